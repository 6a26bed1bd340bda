/*
 * Popup type with no behavior beyond the base Popup.
 */
using UnityEngine;

public class UIPopupInterstitialAd : Popup {

}
