using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// First-launch offer to remove ads from this game; it closes once the purchase is confirmed.
/// </summary>
public class DialogDorbetorForever : BaseGameDialog
{
	public Text txtPrice;
	public Action RemoveAdsThisGame;

	public void SetupIAPManager(IAPManager iapManager)
	{
		DialogRemoveAds.ShowPrice(iapManager, txtPrice, IAPManager.SKU_REMOVE_ADS_THIS_GAME);
	}

	public void OnBuyClicked()
	{
		if (RemoveAdsThisGame != null)
		{
			RemoveAdsThisGame();
		}
	}

	public void PurchaseSuccess()
	{
		OnCloseClicked("NO_SFX");
	}
}
