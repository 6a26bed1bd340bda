/*
 * Holds one song's catalog entry and player state: index, source file, localized title and
 * composer, price, lock and like flags, lock type, best score, tier and play count, with no logic
 * of its own.
 */
using UnityEngine;

public class Music {
	public enum MusicLockType {
		Free,
		AD,
		Jewel,
		Star,
		Crown
	}

	public int index;

	public TextAsset musicFile;

	public string musicTitle;
	public string musicComposer;

	private int tier = -1;

	private int highestScore;
	public int HighestScore {
		get { return highestScore; }
		set { highestScore = value; }
	}

	public int Tier {
		get { return tier; }
		set { tier = value; }
	}

	public int price;

	private bool isLocked;
	public bool IsLocked {
		get { return isLocked; }
		set { isLocked = value; }
	}

	private bool isLike;
	public bool IsLike {
		get { return isLike; }
		set { isLike = value; }
	}

	private MusicLockType lockType;
	public MusicLockType LockType {
		get { return lockType; }
		set { lockType = value; }
	}

	public int playCount;
}
