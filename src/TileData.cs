/*
 * Loads the tile skin table from the TileSheet resource and combines each entry's lock type with
 * lock states saved in PlayerPrefs. SetUnlock marks one skin Free and saves the lock states of all
 * skins.
 */
using System.Collections.Generic;
using UnityEngine;

public class TileSheetCustomData{
    public int Index;
    public TileData.TileLockType LockType;
    public int Price;
    public int Voice;


    public TileSheetCustomData(TileSheetData tileSheetData)
    {
        Index = tileSheetData.Index;
        Price = tileSheetData.Price;
        Voice = tileSheetData.Voice;
        // The Locktype text must match a TileLockType name exactly, or Enum.Parse throws.
        LockType = (TileData.TileLockType)System.Enum.Parse (typeof(TileData.TileLockType), tileSheetData.Locktype) ;
    }
}

public class TileData : MonoSingleton<TileData>
{
    public List<Sprite> listLobbyTileSprite;
    public List<Sprite> listSingleTileSprite;
    public List<Sprite> listLongTileSprite;
    public List<TileSheetCustomData> listTileSheetData = new List<TileSheetCustomData>();

    private readonly string KEY_LIST_LOCK = "TileLock";

    public enum TileLockType{ None=-1, Free, Ad, Jewel }

    public override void Awake()
    {
        TileSheet loadedTileSheet = Resources.Load<TileSheet> ("TileSheet");
        for (int i = 0; i < loadedTileSheet.dataArray.Length; i++) {
            listTileSheetData.Add (new TileSheetCustomData (loadedTileSheet.dataArray [i]));
        }

        // Saved values are compared below with TileLockType numbers, where -1 is None and 0 is
        // Free.
        int[] lockTypeInt = PlayerPrefsX.GetIntArray (KEY_LIST_LOCK, -1,loadedTileSheet.dataArray.Length);

        for (int i = 0; i < lockTypeInt.Length; i++) {
            // A -1 entry takes the sheet's type in this local array only; a saved 0 unlocks the
            // skin; any other saved value leaves the sheet's type as it is.
            if (lockTypeInt [i] == -1) {
                lockTypeInt [i] = (int)listTileSheetData [i].LockType;
            }
            else if (lockTypeInt [i] == 0) {
                listTileSheetData[i].LockType = TileLockType.Free;
            }
        }
    }

    public void SetUnlock(int index){
        listTileSheetData [index].LockType = TileLockType.Free;
        List<int> lockTypeInt = new List<int> ();
        for(int i = 0 ; i < listTileSheetData.Count ; i ++){
            // Every entry is written, so after the first unlock every skin has a saved value.
            lockTypeInt.Add ((int)listTileSheetData [i].LockType);
        }
        PlayerPrefsX.SetIntArray (KEY_LIST_LOCK, lockTypeInt.ToArray ());
    }
}
