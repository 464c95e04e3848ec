using System;
using UnityEngine;
using UnityEngine.UI;
using OnePF;
using Zenject;

/// <summary>
/// Offers the no-ads purchases still left to buy; each button hands its purchase to the scene.
/// </summary>
public class DialogRemoveAds : BaseGameDialog
{
	public GameObject btnThisGame;
	public GameObject btnAllGames;
	public Text txtPriceThisGame;
	public Text txtPriceAllGames;
	public Action RemoveAdsThisGame;
	public Action RemoveAdsAllGames;

	[Inject]
	private IAPManager mIAPManager;

	public override void OnLoaded(string data)
	{
		AccountManager acc = AccountManager.Instance;
		if (btnThisGame != null)
		{
			btnThisGame.SetActive(acc.isProductionAllowed && !acc.IsPremiumUser);
		}
		if (btnAllGames != null)
		{
			btnAllGames.SetActive(acc.isSubscriptionAllowed && !acc.IsSubscribeUser);
		}
		ShowPrice(mIAPManager, txtPriceThisGame, IAPManager.SKU_REMOVE_ADS_THIS_GAME);
		ShowPrice(mIAPManager, txtPriceAllGames, IAPManager.SKU_REMOVE_ADS_ALL_GAMES);
	}

	public void OnBtnThisGameClicked()
	{
		if (RemoveAdsThisGame != null)
		{
			RemoveAdsThisGame();
		}
	}

	public void OnBtnAllGamesClicked()
	{
		if (RemoveAdsAllGames != null)
		{
			RemoveAdsAllGames();
		}
	}

	/// <summary>
	/// The store price, once the inventory knows the item.
	/// </summary>
	public static void ShowPrice(IAPManager iapManager, Text text, string sku)
	{
		SkuDetails details = iapManager != null ? iapManager.GetCurrentPurchasingSkuDetails(sku) : null;
		if (text != null && details != null)
		{
			text.text = details.Price;
		}
	}
}
