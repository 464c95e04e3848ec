// Stand-in for the OpenIAB (OnePF) billing plugin: a store that answers unpaid; only a test's own call lets a SKU be bought.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace OnePF
{
	public enum OptionsVerifyMode { VERIFY_EVERYTHING }
	public enum SearchStrategy { INSTALLER_THEN_BEST_FIT }

	public class Options
	{
		public int discoveryTimeoutMs;
		public bool checkInventory;
		public int checkInventoryTimeoutMs;
		public OptionsVerifyMode verifyMode;
		public SearchStrategy storeSearchStrategy;
		public string[] prefferedStoreNames;
		public string[] availableStoreNames;
		public Dictionary<string, string> storeKeys;
	}

	public class OpenIAB_Android
	{
		public const string STORE_GOOGLE = "com.google.play";
	}

	public class Purchase
	{
		public string Sku { get; internal set; }
		internal string appSku;
	}

	public class SkuDetails
	{
		public string Sku { get; internal set; }
		public string Price { get; internal set; }
		public string CurrencyCode { get; internal set; }
	}

	public class Inventory
	{
		internal Dictionary<string, Purchase> purchases = new Dictionary<string, Purchase>();
		internal Dictionary<string, SkuDetails> details = new Dictionary<string, SkuDetails>();
		public Purchase GetPurchase(string sku) { Purchase p; purchases.TryGetValue(sku, out p); return p; }
		public SkuDetails GetSkuDetails(string sku) { SkuDetails d; details.TryGetValue(sku, out d); return d; }
	}

	public class OpenIABEventManager
	{
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<Inventory> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<Purchase> purchaseSucceededEvent;
		public static event Action<int, string> purchaseFailedEvent;
		public static event Action<Purchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		static OpenIABEventManager()
		{
			EngineHost.Resetting += () => { billingSupportedEvent = null; queryInventorySucceededEvent = null; purchaseSucceededEvent = consumePurchaseSucceededEvent = null; };
			EngineHost.Resetting += () => billingNotSupportedEvent = queryInventoryFailedEvent = consumePurchaseFailedEvent = null;
			EngineHost.Resetting += () => purchaseFailedEvent = null;
		}

		internal static void BillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
		internal static void InventoryReady(Inventory i) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(i); }
		internal static void Purchased(Purchase p) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(p); }
		internal static void PurchaseFailed(int code, string msg) { if (purchaseFailedEvent != null) purchaseFailedEvent(code, msg); }
		internal static void Consumed(Purchase p) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(p); }
		internal static void ConsumeFailed(string msg) { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(msg); }
	}

	public class OpenIAB
	{
		const string Price = "$0.99", Currency = "USD";
		static readonly Dictionary<string, string> storeSkus = new Dictionary<string, string>();
		static readonly HashSet<string> buyable = new HashSet<string>();
		static readonly Dictionary<string, Purchase> owned = new Dictionary<string, Purchase>();
		static Options options;

		static OpenIAB() { EngineHost.Resetting += () => { storeSkus.Clear(); buyable.Clear(); owned.Clear(); options = null; }; }

		// Test hook only (nothing in the project calls it): the store lets this SKU be bought; the purchase then succeeds and the SKU is owned.
		public static void TestAllowPurchase(string sku) { buyable.Add(sku); }

		/// <summary>
		/// storeName is ignored here, so one store SKU serves every store; OpenIAB keeps a separate
		/// mapping per store.
		/// </summary>
		public static void mapSku(string sku, string storeName, string storeSku) { storeSkus[sku] = storeSku; }

		/// <summary>
		/// The options are stored but never read, and billing is always reported as supported;
		/// OpenIAB can raise billingNotSupportedEvent when no store is found.
		/// </summary>
		public static void init(Options options)
		{
			OpenIAB.options = options;
			EngineHost.Post(OpenIABEventManager.BillingSupported);
		}

		public static void queryInventory(string[] skus)
		{
			EngineHost.Post(() =>
			{
				Inventory inv = new Inventory();
				// Every queried SKU gets the same fixed price and currency, and the query never
				// fails, unlike a real store lookup.
				foreach (string s in skus) inv.details[s] = new SkuDetails { Sku = s, Price = Price, CurrencyCode = Currency };
				foreach (KeyValuePair<string, Purchase> p in owned) inv.purchases[p.Key] = p.Value;
				OpenIABEventManager.InventoryReady(inv);
			});
		}

		public static void purchaseProduct(string sku)
		{
			EngineHost.Post(() =>
			{
				if (owned.ContainsKey(sku)) OpenIABEventManager.PurchaseFailed(7, "Unable to buy item (response: 7:Item Already Owned)");
				else if (!buyable.Contains(sku)) OpenIABEventManager.PurchaseFailed(-1005, "User canceled.");
				else
				{
					string s;
					Purchase p = owned[sku] = new Purchase { Sku = storeSkus.TryGetValue(sku, out s) ? s : sku, appSku = sku };
					OpenIABEventManager.Purchased(p);
				}
			});
		}

		public static void consumeProduct(Purchase purchase)
		{
			EngineHost.Post(() =>
			{
				if (purchase != null && owned.Remove(purchase.appSku)) OpenIABEventManager.Consumed(purchase);
				else OpenIABEventManager.ConsumeFailed("Item not owned");
			});
		}
	}
}
