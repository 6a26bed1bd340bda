/*
 * Stores a table of text rows as a Unity asset. LangSheet holds an array of LangSheetData rows
 * plus two name strings that are hidden in the Inspector. Each row pairs a Key with one string per
 * column, and the strings are read and written through property wrappers around private serialized
 * fields.
 */
using UnityEngine;

[System.Serializable]
public class LangSheet : ScriptableObject
{
	[HideInInspector]
	[SerializeField]
	public string SheetName = string.Empty;
	[HideInInspector]
	[SerializeField]
	public string WorksheetName = string.Empty;

	public LangSheetData[] dataArray;


	void OnEnable()
	{
		// OnEnable swaps a null array for an empty one, so code reading dataArray can loop over it
		// without a null check; an array that was already loaded is left untouched.
		if (this.dataArray == null)
		{
			this.dataArray = new LangSheetData[0];
		}
	}
}


[System.Serializable]
public class LangSheetData
{
	[SerializeField]
	private string key;
	[SerializeField]
	private string en;
	[SerializeField]
	private string kr;
	[SerializeField]
	private string jp;
	[SerializeField]
	private string vn;
	[SerializeField]
	private string id;
	[SerializeField]
	private string pt;
	[SerializeField]
	private string es;
	[SerializeField]
	private string th;
	[SerializeField]
	private string tr;

	public string Key { get { return key; } set { key = value; } }
	public string En { get { return en; } set { en = value; } }
	public string Kr { get { return kr; } set { kr = value; } }
	public string Jp { get { return jp; } set { jp = value; } }
	public string Vn { get { return vn; } set { vn = value; } }
	public string Id { get { return id; } set { id = value; } }
	public string Pt { get { return pt; } set { pt = value; } }
	public string Es { get { return es; } set { es = value; } }
	public string Th { get { return th; } set { th = value; } }
	public string Tr { get { return tr; } set { tr = value; } }
}
