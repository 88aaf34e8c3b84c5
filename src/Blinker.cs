using UnityEngine;
using System.Collections;

public class Blinker : MonoBehaviour
{
    private float scoreBlink;
    public float speed = 2f;
    public float sizeMultiplier = 0.25f;
    
    void OnEnable() 
    {
        StartCoroutine(BlinkScore());
    }
    
    IEnumerator BlinkScore () 
    {
        float startTime = Time.time;
        float deltaTime = 0f;
        while (true)
        {
            deltaTime = Time.time - startTime;
     
            scoreBlink += Time.deltaTime * speed;			// Increasing variable over time, makes model grow, shrink
        
	        if (scoreBlink > 4.0f) {						// Clamping variable
		        scoreBlink = 4.0f;
	        }
	
            transform.localScale = Vector3.one * (1.0f + Mathf.Clamp01(Mathf.Sin(scoreBlink))  * sizeMultiplier );	// Mathf.Sin(scoreBlink) creates a pulse. Another Mathf.Clamp01 gets rid of negative values
            startTime += deltaTime;
            yield return null;
        }
        
        
    }

    public void Blink()
    {
        scoreBlink = 0f;
    }
}
