/*
 * Drives one tile entry in a list. Start reads the tile's sprite and lock type from the shared
 * TileData sheet by index, and a click forwards that index to the UITileSelector two levels up. A
 * locked tile shows either an ad button or a jewel-price button. A finished ad and a successful
 * jewel payment both go through UnlockTile, which records the unlock, makes it the player's tile
 * and redraws the entry as free.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Item list tile script. pool list의 아이템 하나에 들어가는 스크립트. 타일 해금 버튼+기능 제어
/// </summary>
public class ItemListTile : MonoBehaviour
{
	/// <summary>
	/// Position in TileData's sprite and sheet lists; index + 1 is the one-based number sent in
	/// events.
	/// </summary>
	public int index;
	public Image ImageTile;
	public GameObject NewBadge;
	public GameObject ObjButtonAd;
	public GameObject ObjButtonJewel;
	public Text TextJewelPrice;

	private Color colorLock = new Color(0.25f, 0.25f, 0.25f, 1f);

	private void Start ()
	{		
		// The badge appears only when the player-level flag is on and the tile is past the first
		// six (index 6 or higher).
		NewBadge.SetActive (MonoSingleton<PlayerDataManager>.Inst.ShowNewBadge && index >= 6);
		ImageTile.sprite = MonoSingleton<TileData>.Inst.listLobbyTileSprite [index];

		ChangeLockType (MonoSingleton<TileData>.Inst.listTileSheetData [index].LockType);

		GetComponent<Button> ().onClick.AddListener (() => {
			// The selector is looked up at click time, so the tile must sit exactly two levels
			// below it.
			transform.parent.parent.GetComponent<UITileSelector>().SelectTileWithIndex(index);
		});
	}

	///<summary>
	/// 광고를 보고 타일 보기. 
	///</summary>
	public void OnPressAD ()
	{
		SoundSFX.Play (SFXIndex.Click);

		if (MonoSingleton<IRVManager>.Inst.CurrentNetStatus == CurrentNetworkStatus.Offline) {
			MonoSingleton<PopupManager>.Inst.Open (PopupType.PopupNetworkOffline);
		}
		else {
			MonoSingleton<AdNetworkManager>.Inst.ShowRewardVideoAd (
				AppEventManager.AdPlacement.Tile_Unlock,
				() =>
				{
					// Runs only from the ad's reward callback; offline opens the notice popup and
					// unlocks nothing.
					UnlockTile(true);
				}
			);
		}
	}

	///<summary>
	/// 젬으로 타일 보기
	///</summary>
	public void OnPressBuyByJewel ()
	{
		SoundSFX.Play (SFXIndex.Click);

		// DecreaseJewel reports whether the charge succeeded; on false the needed-jewels reason is
		// stored before the shop opens.
		if (MonoSingleton<PlayerDataManager>.Inst.DecreaseJewel (MonoSingleton<TileData>.Inst.listTileSheetData [index].Price, AppEventManager.Category.Unlock_Tile)) {
			SoundSFX.Play (SFXIndex.UseJewelInLobby);
			MonoSingleton<UITopMenu>.Inst.ShowDecreaseJewelEffect ();
			UnlockTile (false);
		} 
		else {
			AppEventManager.m_TempBox.jewelCategory = AppEventManager.NeededJewelsForWhat.Unlock_Tile;
			MonoSingleton<PlayerDataManager>.Inst.OpenJewelShopPopup ();
		}
	}

	///<summary>
	/// 타일 구매 완료
	///</summary>
	private void UnlockTile (bool isUnlockForAd)
	{
		MonoSingleton<AppEventManager>.Inst.SendAppEventTileUnlocked
		(
			isUnlockForAd ? "AD" : "Jewel", 
			isUnlockForAd ? 0 : MonoSingleton<TileData>.Inst.listTileSheetData [index].Price, 
			MonoSingleton<LocalizingStringManager>.Inst.GetLangValue ( "CAT_NAME_" + (index + 1).ToString ()), 
			index + 1
		);

		MonoSingleton<TileData>.Inst.SetUnlock (index);
		MonoSingleton<PlayerDataManager>.Inst.SetTileIndex (index);

		transform.parent.parent.GetComponent<UITileSelector> ().UnlockTile (index);
		ChangeLockType (TileData.TileLockType.Free);
	}

	///<summary>
	/// 타일 lock 상태에 따른 연출 변경
	///</summary>
	private void ChangeLockType (TileData.TileLockType newLockType)
	{
		// A lock type outside these three leaves the color and buttons as they were.
		switch (newLockType) {
			case TileData.TileLockType.Free: {
				ImageTile.color = Color.white;
				ObjButtonAd.SetActive (false);
				ObjButtonJewel.SetActive (false);
				break;
			}
			case TileData.TileLockType.Ad: {
				ImageTile.color = colorLock;
				ObjButtonAd.SetActive (true);
				ObjButtonJewel.SetActive (false);
				break;
			}
			case TileData.TileLockType.Jewel: {
				ImageTile.color = colorLock;
				ObjButtonAd.SetActive (false);
				ObjButtonJewel.SetActive (true);
				TextJewelPrice.text = MonoSingleton<TileData>.Inst.listTileSheetData [index].Price.ToString ();
				break;
			}
		}
	}
}
