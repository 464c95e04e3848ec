/*
 * Runs in-app billing through OpenIAB against the Google store for two internal SKUs: a one-game
 * ad removal and an all-games subscription. Start maps those SKUs to store IDs from GameConfigs,
 * and init starts OpenIAB. A coroutine then waits for the billing-supported event before it
 * queries the inventory. A successful query stores the inventory on the instance and in a static
 * field, and every lookup here reads it. Each purchase call keeps one pair of result callbacks,
 * which the OpenIAB event handlers invoke later.
 */
using UnityEngine;
using System.Collections;
using OnePF;
using System;
using System.Collections.Generic;
using GooglePlayGames;

public class IAPManager : MonoBehaviour
{

	/// <summary>
	/// Set only by the billing-supported event; the inventory query coroutine waits on it.
	/// </summary>
	private bool _isInitialized = false;
	private Inventory _inventory;
	/// <summary>
	/// Static copy of the last successfully queried inventory, readable without a reference to this
	/// component; null until the first successful query.
	/// </summary>
	public static Inventory inventoryInstance = null;
	
	public const string SKU_REMOVE_ADS_THIS_GAME = "RemoveAdsThisGame";
	public const string SKU_REMOVE_ADS_ALL_GAMES = "RemoveAdsAllGames";
	
	public delegate void PurchaseSuccessed(OnePF.Purchase purchaseInfo);
	public delegate void PurchaseFailed(int error, string message);
	public delegate void TransactionRestoreFailed (string purchaseInfo);
	public delegate void TransactionRestoreSucceed ();
	
	/// <summary>
	/// Only the latest purchase call's callbacks are kept, so a second purchase started before the
	/// first reports back redirects the first result.
	/// </summary>
	private PurchaseSuccessed purchaseSuccessedCallback;
	private PurchaseFailed purchaseFailedCallback;
	
	private TransactionRestoreFailed restoreTransactionFailedCallback;
	private TransactionRestoreSucceed restoreTransactionSucceedCallback;
	
	public SkuDetails selectedSku;
	
	public void purchaseProduct(string productID, PurchaseSuccessed successedCB, PurchaseFailed failedCB){
		purchaseSuccessedCallback = successedCB;
		purchaseFailedCallback = failedCB;
		
		selectedSku = GetCurrentPurchasingSkuDetails(productID);
		
		PhoenixDebug.Log("curency Code: " + selectedSku.CurrencyCode);
		
		Purchase p = GetPurchase(productID);
		
		// When the inventory already holds a purchase for this SKU, success is reported
		// synchronously and the store is not contacted.
		if(p != null){
			
			PhoenixDebug.Log("Already bought " + productID);
			purchaseSuccessedCallback(p);
			
		}else{
			OpenIAB.purchaseProduct(productID);
		}
	}
	
	/// <summary>
	/// Unlike purchaseProduct, no owned-purchase check is made; the request always goes to the
	/// store.
	/// </summary>
	public void purchaseSubscription(string productID, PurchaseSuccessed successedCB, PurchaseFailed failedCB){
		purchaseSuccessedCallback = successedCB;
		purchaseFailedCallback = failedCB;
		
		selectedSku = GetCurrentPurchasingSkuDetails(productID);
		
		PhoenixDebug.Log("curency Code: " + selectedSku.CurrencyCode);
		
		OpenIAB.purchaseProduct(productID);
	}
	
	public OnePF.Purchase GetPurchase(string sku)
	{
		if (_inventory != null)
		{
			return _inventory.GetPurchase(sku);
		}
		return null;
	}
	
	public OnePF.SkuDetails GetCurrentPurchasingSkuDetails(string sku)
	{
		if (_inventory != null)
		{
			return _inventory.GetSkuDetails (sku);
		}
		return null;
	}
	
	/// <summary>
	/// Before an inventory has arrived this returns the literal "InvalidValue" instead of a price.
	/// </summary>
	public string GetPriceFromSKUDetails(string sku){
		if (_inventory != null)
		{
			return _inventory.GetSkuDetails (sku).Price;
		}
		return "InvalidValue";
	}
	
	/// <summary>
	/// Handlers are removed again in OnDisable, so billing results arriving while disabled reach no
	/// handler here.
	/// </summary>
	private void OnEnable () {
		OpenIABEventManager.billingSupportedEvent += billingSupportedEvent;
		OpenIABEventManager.billingNotSupportedEvent += billingNotSupportedEvent;
		OpenIABEventManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		OpenIABEventManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		OpenIABEventManager.purchaseSucceededEvent += purchaseSucceededEvent;
		OpenIABEventManager.purchaseFailedEvent += purchaseFailedEvent;
		OpenIABEventManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		OpenIABEventManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
	}
	
	private void OnDisable () {
		OpenIABEventManager.billingSupportedEvent -= billingSupportedEvent;
		OpenIABEventManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		OpenIABEventManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		OpenIABEventManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
		OpenIABEventManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		OpenIABEventManager.purchaseFailedEvent -= purchaseFailedEvent;
		OpenIABEventManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		OpenIABEventManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
	}

	private void billingSupportedEvent() {
		_isInitialized = true;
		PhoenixDebug.Log("billingSupportedEvent");
	}
	
	private void billingNotSupportedEvent(string error) {
		PhoenixDebug.Log("billingNotSupportedEvent: " + error);
	}
	
	/// <summary>
	/// A null inventory keeps the previous one; a non-null one replaces both copies before
	/// AccountManager reads SKU details from it.
	/// </summary>
	private void queryInventorySucceededEvent(Inventory inventory) {
		PhoenixDebug.Log("Dorbetor4EverDebug - queryInventorySucceededEvent: " + inventory);
		if (inventory != null)
		{
			_inventory = inventory;
			inventoryInstance = inventory;
			
			AccountManager.Instance.SetSKUDetails();
			
			Purchase pur = GetPurchase(SKU_REMOVE_ADS_THIS_GAME);
			if(pur != null)
			{
				// The owned one-game item is consumed only when the stored
				// "previously_clamped_user" preference equals the current Play Games user id; the
				// consume handlers only log the outcome.
				if (PlayerPrefs.GetString("previously_clamped_user").Equals(PlayGamesPlatform.Instance.localUser.id))
				{
					PhoenixDebug.Log("IAP - Different user logged in, comsuming old item RemoveAdsThisGame");
					OpenIAB.consumeProduct(pur);
				}
			}
			else
			{
				PhoenixDebug.Log("IAP - SKU_REMOVE_ADS_THIS_GAME not found");
			}
		} 
		else
		{
			PhoenixDebug.Log("Inventory is null");
		}
	}
	
	private void queryInventoryFailedEvent(string error) {
		PhoenixDebug.Log("queryInventoryFailedEvent: " + error);
	}
	
	private void purchaseSucceededEvent(Purchase purchase) {
		purchaseSuccessedCallback(purchase);
		PhoenixDebug.Log("purchaseSucceededEvent: " + purchase);
	}
	
	private void purchaseFailedEvent(int errorCode, string errorMessage) {
		purchaseFailedCallback(errorCode, errorMessage);
		PhoenixDebug.Log("purchaseFailedEvent: " + errorMessage);
	}
	
	private void consumePurchaseSucceededEvent(Purchase purchase) {
		PhoenixDebug.Log("consumePurchaseSucceededEvent: " + purchase);
	}

	private void consumePurchaseFailedEvent(string error) {
		PhoenixDebug.Log("consumePurchaseFailedEvent: " + error);
	}
	
	/// <summary>
	/// Each SKU is mapped only when its configured store ID is non-empty, and mapping is done
	/// before init.
	/// </summary>
	void Start(){
		if (!string.IsNullOrEmpty(GameConfigs.Android_NoAdsItem))
		{
			OpenIAB.mapSku(SKU_REMOVE_ADS_THIS_GAME, OpenIAB_Android.STORE_GOOGLE, GameConfigs.Android_NoAdsItem);
		}
			
		if (!string.IsNullOrEmpty(GameConfigs.Android_SubscriptionItem))
		{
			OpenIAB.mapSku(SKU_REMOVE_ADS_ALL_GAMES, OpenIAB_Android.STORE_GOOGLE, GameConfigs.Android_SubscriptionItem);
		}
		
		init ();
	}
	
	void init(){
		Options opt = new Options();
		opt.checkInventoryTimeoutMs = 20000;
		opt.discoveryTimeoutMs = 10000;
		// With this off, the inventory is fetched only by the explicit query in getProductList.
		opt.checkInventory = false;
		opt.verifyMode = OptionsVerifyMode.VERIFY_EVERYTHING;
		opt.prefferedStoreNames = new string[] { OpenIAB_Android.STORE_GOOGLE };
		opt.availableStoreNames = new string[] { OpenIAB_Android.STORE_GOOGLE };
		opt.storeKeys = new Dictionary<string, string>{ {OpenIAB_Android.STORE_GOOGLE, GameConfigs.googlePublicKey }};
		opt.storeSearchStrategy = SearchStrategy.INSTALLER_THEN_BEST_FIT;
		
		OpenIAB.init (opt);
		
		StartCoroutine(getProductList ());
	}
	
	/// <summary>
	/// Polls every 0.5 s until billing is supported. If that event never comes, this keeps polling
	/// for the component's lifetime.
	/// </summary>
	IEnumerator getProductList(){
		while(!_isInitialized) {
			yield return new WaitForSeconds (0.5f);
		}
		
		// The result arrives through queryInventorySucceededEvent, or through
		// queryInventoryFailedEvent, which only logs and leaves the inventory null.
		OpenIAB.queryInventory(new string[]{SKU_REMOVE_ADS_THIS_GAME, SKU_REMOVE_ADS_ALL_GAMES});
	}
	
	
	public static Inventory getInventoryInstance(){
		return inventoryInstance;
	}
}
