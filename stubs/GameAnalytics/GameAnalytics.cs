// Stand-in for the GameAnalytics SDK: its component, and Initialize, which logs that analytics started.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public class GameAnalytics : MonoBehaviour
    {
        public static void Initialize() => Debug.Log("GameAnalytics initialized");
    }
}
