/*
 * Singleton top menu whose buttons open the jewel shop, credits and leaderboard and toggle sound
 * effects; it can also briefly show a jewel-decrease effect. Each button handler plays a click
 * sound first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UITopMenu : MonoSingleton<UITopMenu>
{
    public Toggle toggleSound;
	public GameObject effDecreaseJewel;
	public GameObject objGoogleRank;

	private void OnEnable()
	{
		// Each time the menu is enabled, the toggle is synced to the saved setting and the rank
		// object is hidden outside Android.
		toggleSound.isOn = MonoSingleton<PlayerDataManager>.Inst.IsOnSoundEffect;
		effDecreaseJewel.SetActive(false);
		
		if (Application.platform != RuntimePlatform.Android)
			objGoogleRank.SetActive(false);
	}

    public void OnPressButtonJewelShop()
    {
        SoundSFX.Play(SFXIndex.Click);

        if (MonoSingleton<IRVManager>.Inst.CurrentNetStatus == CurrentNetworkStatus.Offline)
        {
            MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupNetworkOffline);
        }
        else
        {
            // The jewel purpose is reset to NULL so the shop opens with no pending need.
            AppEventManager.m_TempBox.jewelCategory = AppEventManager.NeededJewelsForWhat.NULL;
            MonoSingleton<PlayerDataManager>.Inst.OpenJewelShopPopup();
        }
    }

    public void OnPressButtonSoundOnOff(bool changed)
    {
        SoundSFX.Play(SFXIndex.Click);

        MonoSingleton<PlayerDataManager>.Inst.IsOnSoundEffect = changed;
        // The sound manager's flag is the inverse of the toggle, so an off toggle mutes SFX.
        SoundManager.Instance.offTheSFX = !changed;
        MonoSingleton<PlayerDataManager>.Inst.SetOptionSoundOnOff();
    }

    public void OnPressButtonCredits()
    {
        SoundSFX.Play(SFXIndex.Click);
        MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupCredit);
    }

	public void OnPressButtonRank()
	{
		SoundSFX.Play(SFXIndex.Click);
		MonoSingleton<GPGSManager>.Inst.ShowLeaderBoard();
	}

	/// <summary>보석 개수 감소 효과 재생</summary>
	public void ShowDecreaseJewelEffect()
	{
		StartCoroutine(PlayDecreaseJewelEffect());
	}
	
	/// <summary>
	/// Shows the effect for one second; a call within that second starts an overlapping run, and
	/// whichever run finishes first hides the effect.
	/// </summary>
	private IEnumerator PlayDecreaseJewelEffect()
	{
		effDecreaseJewel.SetActive(true);
		yield return new WaitForSeconds(1);
		effDecreaseJewel.SetActive(false);
	}
}
