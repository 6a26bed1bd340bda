/*
 * Quit confirmation popup that adds nothing to the Popup base class.
 */
using UnityEngine;

public class UIPopupQuitGame : Popup
{
}
