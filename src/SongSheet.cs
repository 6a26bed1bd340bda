/*
 * Stores a table of song rows as a Unity asset. Each row holds an index, a title, a composer, a
 * price and an integer locked value, all behind property wrappers.
 */
using UnityEngine;

[System.Serializable]
public class SongSheet : ScriptableObject
{
	[HideInInspector]
	[SerializeField]
	public string SheetName = string.Empty;
	[HideInInspector]
	[SerializeField]
	public string WorksheetName = string.Empty;

	public SongSheetData[] dataArray;


	void OnEnable()
	{
		// A null array becomes empty on enable, so readers can iterate dataArray without checking
		// for null.
		if (this.dataArray == null)
		{
			this.dataArray = new SongSheetData[0];
		}
	}
}


[System.Serializable]
public class SongSheetData
{
	[SerializeField]
	private int index;
	[SerializeField]
	private string title;
	[SerializeField]
	private string composer;
	[SerializeField]
	private int price;
	[SerializeField]
	private int locked;

	public int Index { get { return index; } set { index = value; } }
	public string Title { get { return title; } set { title = value; } }
	public string Composer { get { return composer; } set { composer = value; } }
	public int Price { get { return price; } set { price = value; } }
	public int Locked { get { return locked; } set { locked = value; } }
}
