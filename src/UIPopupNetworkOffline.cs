/*
 * Offline notice popup that plays the click sound after the base close handling.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPopupNetworkOffline : Popup
{
    public override void OnEventClose()
    {
        base.OnEventClose();
        SoundSFX.Play(SFXIndex.Click);
    }
}
