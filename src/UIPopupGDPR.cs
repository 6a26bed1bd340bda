/*
 * Popup whose details button opens a policy page and whose close plays a click.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPopupGDPR : Popup {

	public void OnPressButtonShowDetails ()
	{
		SoundSFX.Play (SFXIndex.Click);

		Application.OpenURL ("http://policy.publisher.example/pp.html");
	}

	public override void OnEventClose ()
	{
		SoundSFX.Play (SFXIndex.Click);

		base.OnEventClose ();
	}
}
