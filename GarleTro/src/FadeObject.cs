using System.Collections;
using UnityEngine;
#if UNITY_5 || UNITY_2017_1_OR_NEWER
using UnityEngine;
#endif

public class FadeObject : MonoBehaviour
{
    float normalAlpha = 1f;
    float fadeTo;
    public float currentAlpha;
    float fadeRate = 0.6f;

    bool objIsTransparent = true;
    bool objIsFadingDown = false;
    bool objIsFadingUp = false;
    bool objIsOpaque = false;

    float holdOpaquenessTime = 3f;

    bool lengthenOpaqueness = false;

    float fadeValue;

    // Use this for initialization
    void Start () 
    {
	}

    public void SetHoldOpaqueTime( float holdTime)
    {
        holdOpaquenessTime = holdTime;
    }
	
	public void DisplayObject()
    {
        if( objIsTransparent )
        {
            objIsFadingUp = true;
            objIsTransparent = false;
            objIsOpaque = false;
        }

        if(objIsFadingDown)
        {
            objIsFadingDown = false;
            objIsFadingUp = true;
        }

        if( objIsOpaque )
        {
            lengthenOpaqueness = true;
        }
    }

	// Update is called once per frame
	void Update ()
    {
        if( !objIsOpaque && !objIsTransparent )
        {
            if( objIsFadingDown )
            {
                currentAlpha = fadeValue;
                fadeValue -= fadeRate * Time.deltaTime;

                if (fadeValue < fadeTo)
                {
                    fadeValue = fadeTo;
                    currentAlpha = fadeTo;
                    objIsFadingDown = false;
                    objIsTransparent = true;
                }
            }

            if( objIsFadingUp )
            {
                currentAlpha = fadeValue;
                fadeValue += fadeRate * Time.deltaTime;

                if( fadeValue >= normalAlpha )
                {
                    fadeValue = normalAlpha;
                    currentAlpha = normalAlpha;
                    objIsFadingUp = false;
                    objIsOpaque = true;
                    StartCoroutine(HoldAlphaTimer());
                }
            }
        }
	}

    public void killFade()
    {
        objIsTransparent = true;
        objIsOpaque = false;
        currentAlpha = 0;
        fadeValue = currentAlpha;
    }



    IEnumerator HoldAlphaTimer()
    {
        yield return new WaitForSeconds(holdOpaquenessTime);

        if (lengthenOpaqueness)
        {
            lengthenOpaqueness = false;
            StartCoroutine(HoldAlphaTimer());
        }
        else
        {
            objIsOpaque = false;
            objIsFadingDown = true;
        }
    }
    public void forceFadeDown()
    {
        objIsOpaque = false;
        objIsFadingUp = false;
        objIsFadingDown = true;
    }
}
