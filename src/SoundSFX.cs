/*
 * Maps sound effect indices to clip names in a static table that the static constructor fills
 * once, then hands the names to SoundManager for playback. Play and PlayCap look up the name, and
 * if an index has no entry they log a message and return null; the string overload of Play skips
 * the table. PlayCapDelay borrows a MonoBehaviour to run a coroutine that calls PlayCap after the
 * delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Soltario;

public class SoundSFX
{
	static private Dictionary<int, string> dicString;
	static SoundSFX()
	{
		dicString = new Dictionary<int, string>();
		dicString.Add(0, "mcpt_common_click");
		dicString.Add(1, "mcpt_lobby_play");
		dicString.Add(2, "mcpt_lobby_jewel_get_01");
		dicString.Add(3, "mcpt_lobby_jewel_get_02");
		dicString.Add(4, "mcpt_lobby_jewel_get_03");
		dicString.Add(5, "mcpt_lobby_use_jewel");
		dicString.Add(6, "mcpt_ingame_popup_revive");
		dicString.Add(7, "mcpt_ingame_bonus_time_start");
		dicString.Add(8, "mcpt_ingame_bonus_time_tile_get");
		dicString.Add(9, "mcpt_result_popup_default");
		dicString.Add(10, "mcpt_result_popup_star_01");
		dicString.Add(11, "mcpt_result_popup_star_02");
		dicString.Add(12, "mcpt_result_popup_star_03");
		dicString.Add(13, "mcpt_result_popup_crown_01");
		dicString.Add(14, "mcpt_result_popup_crown_02");
		dicString.Add(15, "mcpt_result_popup_crown_03");
		dicString.Add(16, "mcpt_ingame_start_cat");
		dicString.Add(17, "mcpt_ingame_start_dog");
	}

	static public AudioSource Play (SFXIndex index, bool loop = false, float delay = 0, SoundManager.SongCallBack endCallBack = null)
	{
		// The enum is cast to int for the lookup, so any SFXIndex value outside the keys 0 to 17
		// ends up here.
		if (dicString.ContainsKey((int)index) == false)
		{
			UnityEngine.Debug.Log ("not set sound index");
			return null;
		}

		return SoundManager.PlaySFX (dicString [(int)index], loop, delay, end_callback:endCallBack);
	}
	static public AudioSource Play (string clipName, bool loop = false, float delay = 0, SoundManager.SongCallBack endCallBack = null)
	{
		return SoundManager.PlaySFX (clipName, loop, delay, end_callback:endCallBack);
	}

	static public AudioSource PlayCap(SFXIndex index , string cappedId = null)
	{
		if (dicString.ContainsKey((int)index) == false)
		{
			UnityEngine.Debug.Log ("not set sound index");
			return null;
		}
		// When no group is given, the group that SoundManager reports for this clip name is used
		// as the cap id.
		if(string.IsNullOrEmpty(cappedId) == true){
			cappedId = SoundManager.Instance.GetGroupName(dicString[(int)index]);
		}
		return SoundManager.PlayCappedSFX(dicString [(int)index] , cappedId);
	}
	static IEnumerator ProcessPlayCapDelay(float delay , SFXIndex index , string cappedId = null)
	{
		yield return new WaitForSeconds(delay);
		PlayCap(index , cappedId);
	}
	static public void PlayCapDelay(MonoBehaviour mono , float delay, SFXIndex index , string cappedId = null)
	{
		// A static class cannot start coroutines itself. The delayed sound plays only if mono
		// lives long enough, because Unity stops its coroutines when its GameObject is deactivated
		// or destroyed.
		mono.StartCoroutine(ProcessPlayCapDelay(delay , index , cappedId));
	}
}
