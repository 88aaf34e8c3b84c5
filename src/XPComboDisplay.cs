/*
 * Combo label whose text, alpha and shake other code sets, while a per-frame coroutine jitters it
 * around its resting position.
 */
using System.Collections;
using UnityEngine.UI;
using UnityEngine;

public class XPComboDisplay : MonoBehaviour
{

    public Text label;
    public float shakeDist = 0.25f;

    private CanvasGroup grp;
    private bool shake;
    private Vector2 ancPos;
    private RectTransform  myTrans;

    void Start()
    {
        grp = GetComponent<CanvasGroup>();	
        myTrans = GetComponent<RectTransform>();
        // Resting position saved once; each frame's offset is added to it, so shaking never
        // drifts.
        ancPos = myTrans.anchoredPosition;
    }


    void OnEnable()
    {
        StartCoroutine(ShakeLoop()); // shake the gui text of this display
    }

    IEnumerator ShakeLoop()
    {
        while (true)
        {
            // OnEnable runs before Start, so the transform may not be cached yet.
            if (myTrans)
            {
                if (shake)
                {
                    myTrans.anchoredPosition = ancPos + new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * shakeDist;
                } else {
                    myTrans.anchoredPosition = ancPos;
                }
            }
            yield return null;
        }
    }

    public void ShakeIt(bool status)
    {
        shake = status;
    }

    public void SetAlpha(float al)
    {
        if (grp)
            grp.alpha = al;
    }

    public void SetText(string txt) {
        if (label)
            label.text = txt;
    }
}
