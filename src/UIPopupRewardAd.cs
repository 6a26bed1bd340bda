/*
 * Countdown popup that hides its close button for forceQuitTime seconds, draining a gauge and
 * showing the whole seconds left, and then reveals the button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIPopupRewardAd : Popup
{
    public Image imgGaugeTime;
    public Text textRemainTime;
    public GameObject btnClose;
    float forceQuitTime = 3f;

    void Start()
    {
        btnClose.SetActive(false);
        StartCoroutine(processDecreaseTime());
    }

    /// <summary>
    /// The coroutine copies the starting value once in Start, so a call made after that only
    /// rescales the gauge.
    /// </summary>
    public void SetQuitTime(float time)
    {
        forceQuitTime = time;
    }

    IEnumerator processDecreaseTime()
    {
        float t = forceQuitTime;

        while (t > 0)
        {
            t -= Time.deltaTime;

            imgGaugeTime.fillAmount = t / forceQuitTime;
            // Truncating and adding one rounds up, so t = 2.3 shows 3 and t = 0.1 shows 1.
            textRemainTime.text = ((int)t+1).ToString();

            yield return null;
        }

        btnClose.SetActive(true);
    }
}
