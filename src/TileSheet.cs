/*
 * Stores a table of tile rows as a Unity asset. Each row holds an index, a lock type string, a
 * price and a voice number.
 */
using UnityEngine;

[System.Serializable]
public class TileSheet : ScriptableObject
{
	[HideInInspector]
	[SerializeField]
	public string SheetName = string.Empty;
	[HideInInspector]
	[SerializeField]
	public string WorksheetName = string.Empty;

	public TileSheetData[] dataArray;


	void OnEnable()
	{
		// Replacing a null array with an empty one lets readers loop over dataArray without a null
		// check.
		if (this.dataArray == null)
		{
			this.dataArray = new TileSheetData[0];
		}
	}
}


[System.Serializable]
public class TileSheetData
{
	[SerializeField]
	private int index;
	[SerializeField]
	private string locktype;
	[SerializeField]
	private int price;
	[SerializeField]
	private int voice;

	public int Index { get { return index; } set { index = value; } }
	public string Locktype { get { return locktype; } set { locktype = value; } }
	public int Price { get { return price; } set { price = value; } }
	public int Voice { get { return voice; } set { voice = value; } }
}
