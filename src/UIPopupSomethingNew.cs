/*
 * Popup with a description text that plays the click sound after the base close handling.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPopupSomethingNew : Popup
{
    public Text TextDesc;
    public override void OnEventClose()
    {
        base.OnEventClose();
        SoundSFX.Play(SFXIndex.Click);
    }
}
