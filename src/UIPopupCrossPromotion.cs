/*
 * Popup whose button closes it, then opens a stored download link.
 */
using UnityEngine;

public class UIPopupCrossPromotion : Popup {

	private string downloadLink = "https://go.onelink.me/app/YOUR_LINK_ID";

	private void Start ()
	{
	
	}

	public void OnPressCrossPromotion ()
	{
		base.OnEventClose ();
		Application.OpenURL(downloadLink);
	}
}
