/*
 * Keeps its object alive through scene loads; it does nothing else.
 */
using UnityEngine;

public class FacebookEnabler : MonoBehaviour
{
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
