/*
 * Popup whose close also plays the click sound.
 */
using UnityEngine;

public class UIPopupCredits : Popup
{
	public override void OnEventClose ()
	{
		base.OnEventClose ();
		
		SoundSFX.Play (SFXIndex.Click);
	}
}
