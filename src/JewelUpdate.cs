using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lobby 최상단 jewel 갯수 업데이트 코드.
/// </summary>
public class JewelUpdate : MonoBehaviour
{
	private Text textJewel;

	private void Start ()
	{
		textJewel = GetComponent<Text> ();
	}

	/// <summary>
	/// Reads the count every frame, so any change to it shows without an event.
	/// </summary>
	private void Update ()
	{
		textJewel.text = MonoSingleton<PlayerDataManager>.Inst.JewelCount.ToString ();
	}
}
