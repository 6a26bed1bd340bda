/*
 * Builds the song list at startup and keeps per-song player state saved. Awake creates one Music
 * per listMusicFile entry, takes price and lock from the SongSheet resource, then overlays saved
 * arrays of best scores, tiers, locks, play counts and likes by index. Each setter changes one
 * song and writes the whole field array back, so saved array positions stay matched to listMusic
 * indices.
 */
using UnityEngine;
using System.Collections.Generic;

public class SongData : MonoSingleton<SongData> {
	public List<TextAsset> listMusicFile;

	public List<Music> listMusic = new List<Music>();

	private readonly string KEY_LIST_HIGHEST_SCORE = "ListHighestScore";
	private readonly string KEY_LIST_TIER = "ListTier";
	public readonly string KEY_LIST_LOCK = "ListLock";
	private readonly string KEY_LIST_PLAY_COUNT = "ListPlayCount";
	private readonly string KEY_LIST_LIKE = "ListLike";

	private SongSheet songSheet;

	public override void Awake() {
		songSheet = Resources.Load<SongSheet>("SongSheet");

		// Expects songSheet.dataArray to have an entry for every music file. Text keys use the
		// 1-based number, so index 0 reads SONG_TITLE_1.
		for(int i = 0; i < listMusicFile.Count; i++) {
			Music music = new Music();
			music.index = i;
			music.musicFile = listMusicFile[i];
			music.price = songSheet.dataArray[i].Price;
			music.IsLocked = songSheet.dataArray[i].Locked == 1;
			music.playCount = 0;

			music.musicTitle = MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("SONG_TITLE_" + (music.index + 1));
			music.musicComposer = MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("SONG_COMPOSER_" + (music.index + 1));

			listMusic.Add(music);
		}

		// Saved values apply only up to each saved array's length; songs past it keep the sheet
		// and initializer defaults.
		var scoreArray = PlayerPrefsX.GetIntArray(KEY_LIST_HIGHEST_SCORE);
		for(int i = 0; i < scoreArray.Length; i++) {
			listMusic[i].HighestScore = scoreArray[i];
		}

		var tierArray = PlayerPrefsX.GetIntArray(KEY_LIST_TIER);
		for(int i = 0; i < tierArray.Length; i++) {
			listMusic[i].Tier = tierArray[i];
		}

		var lockArray = PlayerPrefsX.GetBoolArray(KEY_LIST_LOCK);
		for(int i = 0; i < lockArray.Length; i++) {
			listMusic[i].IsLocked = lockArray[i];
		}

		var playCountArray = PlayerPrefsX.GetIntArray(KEY_LIST_PLAY_COUNT);
		for(int i = 0; i < playCountArray.Length; i++) {
			listMusic[i].playCount = playCountArray[i];
		}

		var likeArray = PlayerPrefsX.GetBoolArray(KEY_LIST_LIKE);
		for(int i = 0; i < likeArray.Length; i++) {
			listMusic[i].IsLike = likeArray[i];
		}
	}

	public void SetHighestScore(int index, int value) {
		listMusic[index].HighestScore = value;

		List<int> scoreList = new List<int>();
		foreach(var music in listMusic) {
			scoreList.Add(music.HighestScore);
		}

		var scoreArray = scoreList.ToArray();
		PlayerPrefsX.SetIntArray(KEY_LIST_HIGHEST_SCORE, scoreArray);
	}

	public void SetTier(int index, int value) {
		listMusic[index].Tier = value;

		List<int> tierList = new List<int>();
		foreach(var music in listMusic) {
			tierList.Add(music.Tier);
		}

		var tierArray = tierList.ToArray();
		PlayerPrefsX.SetIntArray(KEY_LIST_TIER, tierArray);
	}

	public void SetLock(int index, bool value) {
		listMusic[index].IsLocked = value;

		List<bool> lockList = new List<bool>();
		foreach(var music in listMusic) {
			lockList.Add(music.IsLocked);
		}

		var lockArray = lockList.ToArray();
		PlayerPrefsX.SetBoolArray(KEY_LIST_LOCK, lockArray);
	}

	public void SetPlayCount(int index, int value) {
		listMusic[index].playCount = value;

		List<int> playCountList = new List<int>();
		foreach(var music in listMusic) {
			playCountList.Add(music.playCount);
		}

		var playCountArray = playCountList.ToArray();
		PlayerPrefsX.SetIntArray(KEY_LIST_PLAY_COUNT, playCountArray);
	}

	/// <summary>
	/// Like flags are changed on the Music objects directly; this method only writes them all out.
	/// </summary>
	public void SaveSongLike() {
		List<bool> likeList = new List<bool>();
		foreach(var music in listMusic) {
			likeList.Add(music.IsLike);
		}

		var likeArray = likeList.ToArray();
		PlayerPrefsX.SetBoolArray(KEY_LIST_LIKE, likeArray);
	}

	/// <summary>
	/// Sums every song's best score.
	/// </summary>
	public int GetTotalScore() {
		int score = 0;
		for (int i = 0; i < listMusic.Count; i++)
			score += listMusic[i].HighestScore;
		return score;
	}
}
