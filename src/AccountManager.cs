using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Zenject;
using CaldeZa;
using OnePF;
using MyClasses;
using GooglePlayGames;
using Phoenix.Machine.Genesis;

/// <summary>
/// The player's account: local state in PlayerPrefs, the single GameSave and ControllerConfig,
/// and the game-server side (login, role, payments, cloud saves, news, price) through PhoenixSDK.
/// </summary>
public class AccountManager : MonoBehaviour
{
	public enum ESaveSyncingError
	{
		NONE,
		TIMEOUT,
		NO_CONNECTION,
		AUTHENTICATION,
		SERVER_ERROR
	}

	/// <summary>
	/// Seconds a cloud-save sync may take before it fails with TIMEOUT.
	/// </summary>
	public const float SYNC_TIMEOUT = 20f;

	const string KEY_ROLE = "key_user_role";
	const string KEY_STORE_PAID = "key_store_paid_user";
	const string KEY_CLOUD_SAVE = "key_is_cloud_save";
	const string KEY_LOCAL_SAVE_RECONNECT = "key_has_local_save_for_reconnect";
	const string KEY_PROMPT_CLOUD_TRANSFER = "key_ready_prompt_cloud_transfer";
	const string KEY_NEW_NEWS = "key_is_new_news";
	const string KEY_NEWS_VERSION = "key_news_version";
	const int ROLE_PREMIUM = 1, ROLE_SUBSCRIBE = 2;

	static AccountManager mInstance;
	static GameSave mGameSave;
	static ControllerConfig mControllerConfig;

	[Inject] private PhoenixSDK mPhoenixSDK;
	[Inject] private NetworkManager mNetworkManager;
	[Inject] private SaveManager mSaveManager;
	[Inject] private GameManager mGameManager;

	/// <summary>
	/// A purchase waiting for sign-in; dropped when sign-in fails or is cancelled.
	/// </summary>
	public bool buyAfterLogin;

	private List<GameCellDTO> mListCloudSaveInfo = new List<GameCellDTO>();
	private Action mOnSyncSuccess;
	private Action<ESaveSyncingError> mOnSyncFail;
	private int mSyncId;

	public static AccountManager Instance { get { return mInstance; } }

	void Awake()
	{
		mInstance = this;
	}

	//------------------------------------------
	//--------------Local state-----------------
	//------------------------------------------

	public string Country { get { return PlayerPrefs.GetString("key_country", RegionInfo.CurrentRegion.TwoLetterISORegionName); } }
	public string Language { get { return PlayerPrefs.GetString("key_language", CultureInfo.CurrentUICulture.TwoLetterISOLanguageName); } }
	public string GameTitle { get { return Application.productName; } }
	public int UserAge { get { return AgeGatePolicy.UserAge; } }

	/// <summary>
	/// Unknown ages (no age entered) count as under age.
	/// </summary>
	public bool IsUnderAge { get { return UserAge < AgeGatePolicy.STANDARD_AGE; } }
	public bool IsUnderAge_And_IsInAdBlockedRegion { get { return IsUnderAge && !AgeGatePolicy.IsAdsAvailable; } }
	public bool ShowCrossPromotionOnStartUp { get { return !IsNoAdsVersion && !IsUnderAge_And_IsInAdBlockedRegion; } }
	public bool IsEmailFilled { get { return PlayerPrefs.GetInt("key_email_filled", 0) == 1; } }

	// Role as last answered by the server for the signed-in account.
	public bool IsPremiumUser { get { return (PlayerPrefs.GetInt(KEY_ROLE, 0) & ROLE_PREMIUM) != 0; } }
	public bool IsSubscribeUser { get { return (PlayerPrefs.GetInt(KEY_ROLE, 0) & ROLE_SUBSCRIBE) != 0; } }
	public bool IsPaidUser { get { return IsPremiumUser || IsSubscribeUser; } }

	/// <summary>
	/// Paid as far as this device knows: a paid role or an item owned in the store inventory.
	/// </summary>
	public bool IsLocalPaidUser { get { return IsPaidUser || _Get(KEY_STORE_PAID, false); } }
	public bool IsNoAdsVersion { get { return IsLocalPaidUser; } }

	// Each offer is sold only when its store item is configured.
	public bool isProductionAllowed { get { return !string.IsNullOrEmpty(GameConfigs.Android_NoAdsItem); } }
	public bool isSubscriptionAllowed { get { return !string.IsNullOrEmpty(GameConfigs.Android_SubscriptionItem); } }

	public bool IsCloudSave
	{
		get { return _Get(KEY_CLOUD_SAVE, true); }
		set { _Set(KEY_CLOUD_SAVE, value); }
	}

	/// <summary>
	/// Set when a save was made offline (copied to slot -1) and not uploaded yet.
	/// </summary>
	public bool HasLocalSaveForReconnect
	{
		get { return _Get(KEY_LOCAL_SAVE_RECONNECT, false); }
		set { _Set(KEY_LOCAL_SAVE_RECONNECT, value); }
	}

	public bool IsReadyToPromptForCloudSaveTransfer
	{
		get { return _Get(KEY_PROMPT_CLOUD_TRANSFER, false); }
		set { _Set(KEY_PROMPT_CLOUD_TRANSFER, value); }
	}

	public bool IsNewNews
	{
		get { return _Get(KEY_NEW_NEWS, false); }
		set { _Set(KEY_NEW_NEWS, value); }
	}

	/// <summary>
	/// Store price of this game's no-ads item, or the server's premium price once loaded.
	/// </summary>
	public PremiumPrice PremiumPrice { get; private set; }

	public bool IsSaveSyncing { get; set; }

	/// <summary>
	/// Signed in to the game server (the token may have expired since).
	/// </summary>
	public bool IsAuthenticated { get { return !string.IsNullOrEmpty(mPhoenixSDK.UserId); } }

	public List<GameCellDTO> ListCloudSaveInfo { get { return mListCloudSaveInfo; } }

	public GameSave GameSaveManager
	{
		get
		{
			if (mGameSave == null) {
				mGameSave = new GameSave();
			}
			return mGameSave;
		}
	}

	public ControllerConfig ControllerConfigManager
	{
		get
		{
			if (mControllerConfig == null) {
				mControllerConfig = new ControllerConfig();
				if (File.Exists(mControllerConfig.FILE_PATH)) {
					mControllerConfig.LoadJSON(MiniJSON.Json.Deserialize(File.ReadAllText(mControllerConfig.FILE_PATH)) as Dictionary<string, object>);
				}
			}
			return mControllerConfig;
		}
	}

	public void SaveControllerConfig()
	{
		File.WriteAllText(ControllerConfigManager.FILE_PATH, MiniJSON.Json.Serialize(ControllerConfigManager.SaveJSON()));
	}

	/// <summary>
	/// Reads the store inventory: this game's price and whether a no-ads item is owned.
	/// </summary>
	public void SetSKUDetails()
	{
		Inventory inventory = IAPManager.getInventoryInstance();
		if (inventory == null) {
			return;
		}
		SkuDetails details = inventory.GetSkuDetails(IAPManager.SKU_REMOVE_ADS_THIS_GAME);
		if (details != null) {
			PremiumPrice = new PremiumPrice { price = details.Price, currencyCode = details.CurrencyCode };
		}
		_Set(KEY_STORE_PAID, inventory.GetPurchase(IAPManager.SKU_REMOVE_ADS_THIS_GAME) != null
			|| inventory.GetPurchase(IAPManager.SKU_REMOVE_ADS_ALL_GAMES) != null);
	}

	//------------------------------------------
	//--------------Game server-----------------
	//------------------------------------------

	/// <summary>
	/// Ends the sign-in that ServicesManager started: closes its loading dialog, records the
	/// sign-in, then loads the role and syncs the cloud saves.
	/// </summary>
	public void LoginGooglePlay(string authCode)
	{
		mPhoenixSDK.Login(authCode, PlayGamesPlatform.Instance.localUser.id, r => {
			ServicesManager services = ServicesManager.Instance;
			if (GameManager.mLoadingDialog != null) {
				GameManager.mLoadingDialog.FinishedLoading();
				GameManager.mLoadingDialog = null;
			}
			if (services != null) {
				services.isSigningServer = false;
			}
			if (r.code != 0) {
				buyAfterLogin = false;
				mGameManager.CreateConfirmationDialog(string.Empty, MyLocalizationManager.LoadKey("_DIALOG_TITLE_SIGN_IN_ERROR"), MyLocalizationManager.LoadKey("_DIALOG_CONTENT_SIGN_IN_ERROR_GAME_SERVER"));
			} else {
				if (services != null) {
					services.SetSignInStatus(true);
				}
				IsReadyToPromptForCloudSaveTransfer = true;
				mPhoenixSDK.GetRole(role => {
					if (role.code == 0) {
						PlayerPrefs.SetInt(KEY_ROLE, role.data);
					}
				});
				SyncSave();
			}
			if (services != null && services.updateButtonStatusAction != null) {
				services.updateButtonStatusAction(r.code == 0);
			}
		});
	}

	public void SignOutGenesis()
	{
		mPhoenixSDK.Logout();
	}

	/// <summary>
	/// Forgets the signed-out account's role and cloud state; a running sync is dropped.
	/// </summary>
	public void OnLogOut()
	{
		PlayerPrefs.DeleteKey(KEY_ROLE);
		mListCloudSaveInfo.Clear();
		mSyncId++;
		IsSaveSyncing = false;
		IsReadyToPromptForCloudSaveTransfer = false;
	}

	/// <summary>
	/// Answers "" when the server cannot be reached, "ERROR:code" on a server error, else the
	/// payment id.
	/// </summary>
	public void VerifyGooglePayment(Purchase purchase, string currencyCode, Action<string> callback, bool isSubscription)
	{
		mPhoenixSDK.VerifyPayment(purchase.Sku, currencyCode, isSubscription, r =>
			callback(r.code == 0 ? r.data : r.code < 0 ? string.Empty : "ERROR:" + r.code));
	}

	/// <summary>
	/// Binds the payment to this account; the new role is stored before callback runs.
	/// </summary>
	public void ClampUserRole(string paymentId, Action<string> callback)
	{
		mPhoenixSDK.UpdateRole(paymentId, r => {
			if (r.code == 0) {
				PlayerPrefs.SetInt(KEY_ROLE, r.data);
				// IAPManager consumes the store item once it is bound to this player.
				PlayerPrefs.SetString("previously_clamped_user", PlayGamesPlatform.Instance.localUser.id);
			}
			callback(r.code == 0 ? r.message : "ERROR:" + r.code);
		});
	}

	public void LoadNewsUpdate()
	{
		mPhoenixSDK.GetNewsVersion(r => {
			if (r.code == 0 && r.data > PlayerPrefs.GetInt(KEY_NEWS_VERSION, 0)) {
				PlayerPrefs.SetInt(KEY_NEWS_VERSION, r.data);
				IsNewNews = true;
			}
		});
	}

	public void LoadPremiumPrice()
	{
		mPhoenixSDK.GetPremiumPrice(r => {
			if (r.code == 0) {
				PremiumPrice = r.data;
			}
		});
	}

	//------------------------------------------
	//--------------Saves-----------------------
	//------------------------------------------

	/// <summary>
	/// Saves the emulator state to the slot. Offline, the save is also copied to slot -1 for the
	/// reconnect upload. Online with cloud save on, it is uploaded and the upload decides the result.
	/// </summary>
	public void SaveGame(int slotIndex, SaveStateCompleted callback)
	{
		Action<bool> done = status => {
			if (callback != null) {
				callback(status);
			}
		};
		if (mSaveManager.phoenixManager == null) {
			done(false);
			return;
		}
		GameSave gameSave = GameSaveManager;
		gameSave.Save(slotIndex, status => {
			if (!status) {
				done(false);
				return;
			}
			gameSave.SetSlotModifyTime(slotIndex, _Now());
			if (!mNetworkManager.IsConnect) {
				if (slotIndex != -1) {
					gameSave.Copy(slotIndex, -1);
				}
				HasLocalSaveForReconnect = true;
				done(true);
			} else if (IsCloudSave && IsAuthenticated) {
				_Upload(slotIndex, done);
			} else {
				done(true);
			}
		});
	}

	/// <summary>
	/// Puts the offline save (slot -1) into the slot, replacing it, and uploads the slot.
	/// </summary>
	public void UploadLocalSave(int slotIndex, Action<bool> callback)
	{
		GameSave gameSave = GameSaveManager;
		if (gameSave.IsExist(-1)) {
			gameSave.Copy(-1, slotIndex);
			gameSave.SetSlotModifyTime(slotIndex, _Now());
		}
		if (gameSave.IsExist(slotIndex)) {
			_Upload(slotIndex, callback);
		} else {
			callback(false);
		}
	}

	public void RegisterSaveSyncingCallback(Action onSuccess, Action<ESaveSyncingError> onFail)
	{
		mOnSyncSuccess = onSuccess;
		mOnSyncFail = onFail;
	}

	/// <summary>
	/// Reads the cloud slot list and downloads each slot whose cloud copy differs and is newer
	/// (or is missing locally). Without a valid sign-in nothing starts.
	/// </summary>
	public void SyncSave()
	{
		if (IsSaveSyncing || !mPhoenixSDK.isAccessTokenValid()) {
			return;
		}
		IsSaveSyncing = true;
		int id = ++mSyncId;
		StartCoroutine(_SyncTimeout(id));
		mPhoenixSDK.ListCells(r => {
			if (id != mSyncId) {
				return;
			}
			if (r.code != 0) {
				_EndSync(id, _SyncError(r.code));
				return;
			}
			mListCloudSaveInfo = new List<GameCellDTO>(r.data);
			// One extra count for the loop itself, so the end is reached once whatever downloads.
			int pending = 1;
			foreach (GameCellDTO cell in r.data) {
				int slot = int.Parse(cell.gameCellId);
				if (!_IsCloudNewer(slot, cell)) {
					continue;
				}
				pending++;
				mPhoenixSDK.DownloadCell(slot, d => {
					if (id != mSyncId) {
						return;
					}
					if (d.code != 0) {
						_EndSync(id, _SyncError(d.code));
						return;
					}
					File.WriteAllBytes(GameSaveManager.GetSlotPath(slot), d.data);
					_SetCloudTime(slot, cell.dateUpdate);
					if (--pending == 0) {
						_EndSync(id, ESaveSyncingError.NONE);
					}
				});
			}
			if (--pending == 0) {
				_EndSync(id, ESaveSyncingError.NONE);
			}
		});
	}

	IEnumerator _SyncTimeout(int id)
	{
		yield return new WaitForSeconds(SYNC_TIMEOUT);
		_EndSync(id, ESaveSyncingError.TIMEOUT);
	}

	// Finishes sync id once; the callbacks are used up.
	void _EndSync(int id, ESaveSyncingError error)
	{
		if (id != mSyncId) {
			return;
		}
		mSyncId++;
		IsSaveSyncing = false;
		Action onSuccess = mOnSyncSuccess;
		Action<ESaveSyncingError> onFail = mOnSyncFail;
		mOnSyncSuccess = null;
		mOnSyncFail = null;
		if (error == ESaveSyncingError.NONE) {
			if (onSuccess != null) onSuccess();
		} else if (onFail != null) {
			onFail(error);
		}
	}

	static ESaveSyncingError _SyncError(int code)
	{
		return code < 0 ? ESaveSyncingError.NO_CONNECTION : code == 401 ? ESaveSyncingError.AUTHENTICATION : ESaveSyncingError.SERVER_ERROR;
	}

	bool _IsCloudNewer(int slot, GameCellDTO cell)
	{
		GameSave gameSave = GameSaveManager;
		if (!gameSave.IsExist(slot)) {
			return true;
		}
		if (string.Equals(gameSave.GetSlotChecksum(slot), cell.checksum, StringComparison.OrdinalIgnoreCase)) {
			return false;
		}
		return _UnixTime(cell.dateUpdate) > gameSave.GetSlotModifyTime(slot);
	}

	void _Upload(int slotIndex, Action<bool> callback)
	{
		mPhoenixSDK.UploadCell(slotIndex, File.ReadAllBytes(GameSaveManager.GetSlotPath(slotIndex)), r => {
			if (r.code == 0) {
				mListCloudSaveInfo.RemoveAll(c => c.gameCellId == r.data.gameCellId);
				mListCloudSaveInfo.Add(r.data);
				mListCloudSaveInfo.Sort((a, b) => string.CompareOrdinal(a.gameCellId, b.gameCellId));
				_SetCloudTime(slotIndex, r.data.dateUpdate);
			}
			callback(r.code == 0);
		});
	}

	void _SetCloudTime(int slotIndex, string dateUpdate)
	{
		GameSaveManager.SetSlotModifyTime(slotIndex, dateUpdate);
		GameSaveManager.SetLastCloudSaveTimeOfSlot(slotIndex, _UnixTime(dateUpdate));
	}

	static long _UnixTime(string date)
	{
		return MyTime.ConvertDateTimeToUnixTime(DateTime.ParseExact(date, PhoenixSDK.DATE_FORMAT, CultureInfo.InvariantCulture));
	}

	static long _Now()
	{
		return MyTime.ConvertDateTimeToUnixTime(DateTime.UtcNow);
	}

	static bool _Get(string key, bool defaultValue)
	{
		return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
	}

	static void _Set(string key, bool value)
	{
		PlayerPrefs.SetInt(key, value ? 1 : 0);
	}
}
