/*
 * Tutorial popup that shows its first background for 2.5 s, turns on bg2 for another 2.5 s, and
 * then closes itself. On closing it records in PlayerPrefs that the tutorial was shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIPopupTutorial : Popup
{
    public GameObject bg2;

	void Start ()
    {
        StartCoroutine(ProcessTutorial());
    }

    IEnumerator ProcessTutorial()
    {
        bg2.SetActive(false);
        yield return new WaitForSeconds(2.5f);
        bg2.SetActive(true);
        yield return new WaitForSeconds(2.5f);
        OnEventClose();
    }

    public override void OnEventClose()
    {
        base.OnEventClose();
        // Runs on every OnEventClose call, whether it comes from the coroutine or from elsewhere.
        PlayerPrefsX.SetBool(MonoSingleton<PlayerDataManager>.Inst.KEY_IS_TUTORIAL_SHOWN, true);
    }
}
