using UnityEngine;

/// <summary>
/// Refreshes a scene's no-ads button, controls button and ads from the account state.
/// </summary>
public class GameSceneComponent
{
	private BaseGameScene mScene;

	public GameSceneComponent(BaseGameScene scene)
	{
		mScene = scene;
	}

	/// <summary>
	/// The no-ads button stays usable while signed out (the tap asks to sign in) or while some
	/// option is left to buy.
	/// </summary>
	public void UpdateNoAdsButton()
	{
		MainMenuScene menu = mScene as MainMenuScene;
		AccountManager acc = AccountManager.Instance;
		if (menu == null || menu.btnNoAds == null || acc == null)
		{
			return;
		}
		menu.btnNoAds.interactable = !acc.IsAuthenticated
			|| (acc.isSubscriptionAllowed && !acc.IsSubscribeUser)
			|| (acc.isProductionAllowed && !acc.IsPremiumUser);
	}

	/// <summary>
	/// The former leaderboard button opens the controls dialog, which needs no social network: it
	/// stays usable and keeps its leaderboard icon hidden.
	/// </summary>
	public void UpdateLeaderboardButton()
	{
		MainMenuScene menu = mScene as MainMenuScene;
		if (menu == null || menu.btnLeader == null)
		{
			return;
		}
		menu.btnLeader.interactable = true;
		if (menu.leaderboardIcon != null)
		{
			menu.leaderboardIcon.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Players without ads lose the banners; the others get interstitial, rewarded video and
	/// banner loaded.
	/// </summary>
	public void UpdateAds()
	{
		AdsManager ads = Object.FindObjectOfType<AdsManager>();
		AccountManager acc = AccountManager.Instance;
		if (ads == null || acc == null)
		{
			return;
		}
		MainMenuScene menu = mScene as MainMenuScene;
		if (acc.IsNoAdsVersion || acc.IsUnderAge_And_IsInAdBlockedRegion)
		{
			if (menu != null)
			{
				menu.HideNativeBanner();
			}
			ads.DestroyBanner();
		}
		else
		{
			ads.LoadInterstitial();
			ads.LoadRewardedVideoFyber();
			if (menu != null)
			{
				menu.RefreshBanner();
			}
		}
	}
}
