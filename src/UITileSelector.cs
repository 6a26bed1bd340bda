/*
 * Runs a wrap-around horizontal carousel with one tile per tile sheet entry and keeps the tile
 * nearest the center selected. Start builds the row, scrolls the panel to the saved tile index and
 * shows that tile's sprite and name. Each frame, Update moves tiles that drift too far from center
 * to the opposite end and scales up the nearest tile. When the nearest tile changes, Update saves
 * it if it is free and refreshes the name, button and arrows. When no drag is in progress, Update
 * also eases the panel onto that tile.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITileSelector : MonoBehaviour
{
	public GameObject PrefabListTile = null;
	public RectTransform panel = null;
	public GameObject[] tiles = null;
	public RectTransform center = null;
	public Image imgSelectedTile = null;
	public Text textSelectedTileName = null;
	public GameObject rightArrow = null;
	public GameObject leftArrow = null;
	public GameObject objSelectedButton = null;
	
	/// <summary>
	/// Per-tile buffers refilled every frame: the signed offset from center is used for wrapping,
	/// and the absolute offset for finding the nearest tile.
	/// </summary>
	private float[] distance = null;
	private float[] distReposition = null;
	/// <summary>
	/// While true, Update stops easing the panel.
	/// </summary>
	private bool dragging = false;
	
	private int bttnDistance = 0;
	private int minButtonNum = 0;
	public float spacingTile = 195;
	private int bttnLength = 0;

	[HideInInspector]
	public int selectedTileIndex = 0;
	
	private float lerpSpeed = 20;
	private Vector3 ScaleSelected = Vector3.one;
	private Vector3 ScaleUnselected = new Vector3(0.6f, 0.6f, 0.6f);
	void Start ()
	{
		int tileCount = MonoSingleton<TileData>.Inst.listTileSheetData.Count;
		tiles = new GameObject[tileCount];
		
        for (int i = 0; i < MonoSingleton<TileData>.Inst.listTileSheetData.Count; ++i)
        {
        	GameObject tile = Instantiate(PrefabListTile);
			tile.transform.SetParent(panel.transform, false);
			tile.transform.localPosition = new Vector3(i * 200, 84, 0);
        	tile.GetComponent<ItemListTile>().index = i;
        	tile.name = i.ToString();
        	tiles[i] = tile;
        }
		
		bttnLength = tileCount;
		distance = new float[bttnLength];
		distReposition = new float[bttnLength];
		
		// The gap is taken from the first two tiles, so at least two tile entries are needed.
		bttnDistance = (int)Mathf.Abs(tiles[1].GetComponent<RectTransform>().anchoredPosition.x - tiles[0].GetComponent<RectTransform>().anchoredPosition.x);
		
		// Index times minus the gap brings that tile to center; index 3 with a gap of 200 gives x
		// -600.
		panel.anchoredPosition = new Vector2(MonoSingleton<PlayerDataManager>.Inst.TileIndex * -bttnDistance, 0);
		
		selectedTileIndex = MonoSingleton<PlayerDataManager>.Inst.TileIndex;
		imgSelectedTile.sprite = MonoSingleton<TileData>.Inst.listLobbyTileSprite[selectedTileIndex];
		MonoSingleton<LocalizingStringManager>.Inst.SetFont(textSelectedTileName);
		// Name keys start at 1, so index 0 reads CAT_NAME_1.
		textSelectedTileName.text = MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("CAT_NAME_" + (selectedTileIndex + 1));

		ControlArrows();
	}
	
	void Update()
	{
		for (int i = 0; i < bttnLength; i++)
		{
			distReposition[i] = center.GetComponent<RectTransform>().position.x - tiles[i].GetComponent<RectTransform>().position.x;
			// A tile farther left of center than spacing times (count - 1), less 10, jumps right
			// by count times the gap; with 5 tiles at spacing 195 this happens past 770.
			if (distReposition[i] > (spacingTile * (bttnLength - 1)) -10)
			{
				float tmpX = tiles[i].GetComponent<RectTransform>().anchoredPosition.x;
				float tmpY = tiles[i].GetComponent<RectTransform>().anchoredPosition.y;
				
				Vector2 newAnchoredPos = new Vector2(tmpX + (bttnLength * bttnDistance), tmpY);
				tiles[i].GetComponent<RectTransform>().anchoredPosition = newAnchoredPos;
			}
			
			// In the mirror case, a tile that far right of center jumps left by the same amount.
			if (distReposition[i] < -((spacingTile * (bttnLength - 1))  -10))
			{
				float tmpX = tiles[i].GetComponent<RectTransform>().anchoredPosition.x;
				float tmpY = tiles[i].GetComponent<RectTransform>().anchoredPosition.y;
				
				Vector2 newAnchoredPos = new Vector2(tmpX - (bttnLength * bttnDistance), tmpY);
				tiles[i].GetComponent<RectTransform>().anchoredPosition = newAnchoredPos;
			}

			// Measured after the wrap, so a tile just moved to the center counts from there.
			distance[i] = Mathf.Abs(center.GetComponent<RectTransform>().position.x - tiles[i].GetComponent<RectTransform>().position.x);
		}
		
		float minDistance = Mathf.Min(distance);
		for(int a = 0; a < bttnLength; a++)
		{
			// On a tie, each matching tile is enlarged and the later index ends up in
			// minButtonNum.
			if(minDistance == distance[a])
			{
				minButtonNum = a;
				
				tiles[a].transform.localScale = ScaleSelected;
				if (selectedTileIndex != minButtonNum)
				{
					SoundSFX.Play(SFXIndex.Click);
					selectedTileIndex = minButtonNum;

					// Locked tiles change the name but keep the saved tile and the preview image.
					if (MonoSingleton<TileData>.Inst.listTileSheetData[selectedTileIndex].LockType == TileData.TileLockType.Free)
					{
						MonoSingleton<AppEventManager>.Inst.SendAppEventTileChanged(MonoSingleton<PlayerDataManager>.Inst.TileIndex, selectedTileIndex);
						MonoSingleton<PlayerDataManager>.Inst.SetTileIndex(selectedTileIndex);
						imgSelectedTile.sprite = tiles[minButtonNum].GetComponent<Image>().sprite;
					}

					textSelectedTileName.text = MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("CAT_NAME_" + (minButtonNum + 1));
					objSelectedButton.SetActive(MonoSingleton<TileData>.Inst.listTileSheetData[selectedTileIndex].LockType == TileData.TileLockType.Free);

					ControlArrows();
				}
			}
			else
			{
				tiles[a].transform.localScale = ScaleUnselected;
			}
		}
		
		if(dragging == false)
		{
			LerpToBttn(-tiles[minButtonNum].GetComponent<RectTransform>().anchoredPosition.x);
		}
	}
	
	/// <summary>
	/// Each frame covers deltaTime times lerpSpeed of the remaining gap and snaps within 5 units;
	/// at speed 20 and 0.02 s, the panel moves from -100 to -140 toward -200.
	/// </summary>
	void LerpToBttn(float position)
	{
		float newX = Mathf.Lerp(panel.anchoredPosition.x, position, Time.deltaTime * lerpSpeed);
		if(Mathf.Abs(position - newX) < 5)
		    newX = position;
		
		Vector2 newAnchoredPos = new Vector2(newX, panel.anchoredPosition.y);
		panel.anchoredPosition = newAnchoredPos;
	}
	
	public void UnlockTile(int index)
	{
		imgSelectedTile.sprite = tiles[index].GetComponent<Image>().sprite;
		objSelectedButton.SetActive(true);
	}
	
	public void SelectTileWithIndex(int index)
	{
        // This only moves the panel; Update then selects whichever tile ends up nearest.
        panel.anchoredPosition = new Vector2(index * -bttnDistance, 0);
	}
	
	public void SelectTileWithArrow(bool isRight)
	{
		int selectButtonNum = 0;
		
		// The index is clamped, so pressing left at index 0 or right at the last tile stays on
		// that tile.
		if (isRight == true)
			selectButtonNum = Mathf.Min(selectedTileIndex + 1, bttnLength - 1);
		else
			selectButtonNum = Mathf.Max(selectedTileIndex - 1, 0);
		
		panel.anchoredPosition = new Vector2(selectButtonNum * -bttnDistance, 0);
	}

	public void BeginDrag()
	{
		dragging = true;
	}
	
	public void EndDrag()
	{
		// Easing stays at 50 afterwards, since nothing shown sets it back to 20.
		lerpSpeed = 50;
		dragging = false;
	}
	
	void ControlArrows()
	{
		if (selectedTileIndex == 0)
		{
			leftArrow.SetActive(false);
			rightArrow.SetActive(true);
		}
		else if (selectedTileIndex == bttnLength - 1)
		{
			rightArrow.SetActive(false);
			leftArrow.SetActive(true);
		}
		else
		{
			leftArrow.SetActive(true);
			rightArrow.SetActive(true);
		}
	}
}
