// Stand-in for the OpenIAB billing plugin: no store is reached. Billing is supported, the inventory
// holds no purchase and a purchase fails, unless a test's own call to OpenIAB.testMarkOwned says a
// SKU is owned. Answers come at once, through a live OpenIABEventManager as the plugin's do.
using UnityEngine;

#pragma warning disable CS0067

namespace OnePF {
	public enum SearchStrategy { INSTALLER, BEST_FIT, INSTALLER_THEN_BEST_FIT }
	public enum OptionsVerifyMode { VERIFY_EVERYTHING, VERIFY_SKIP, VERIFY_ONLY_KNOWN }

	public class Options {
		public SearchStrategy storeSearchStrategy;
		public OptionsVerifyMode verifyMode;
		public bool checkInventory;
		public string[] availableStoreNames;
		public Dictionary<string, string> storeKeys;
	}

	public static class OpenIAB_Android {
		public const string STORE_GOOGLE = "com.google.play";
	}

	public class Purchase {
		public string Sku;
		public string DeveloperPayload;
		public override string ToString() { return "Purchase " + Sku; }
	}

	public class Inventory {
		readonly Dictionary<string, Purchase> _purchases;
		public Inventory(Dictionary<string, Purchase> purchases) { _purchases = purchases; }
		public Purchase GetPurchase(string sku) { return _purchases.ContainsKey(sku) ? _purchases[sku] : null; }
		public override string ToString() { return "Inventory of " + _purchases.Count + " purchases"; }
	}

	public class OpenIABEventManager : MonoBehaviour {
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<Inventory> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<Purchase> purchaseSucceededEvent;
		public static event Action<int, string> purchaseFailedEvent;
		public static event Action<Purchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;
		public static event Action<string> transactionRestoredEvent;
		public static event Action restoreSucceededEvent;
		public static event Action<string> restoreFailedEvent;

		// The plugin answers through a live event manager only.
		static bool listening { get { return FindObjectOfType(typeof(OpenIABEventManager)); } }
		internal static void BillingSupported() { if (listening) billingSupportedEvent?.Invoke(); }
		internal static void InventoryQueried(Inventory i) { if (listening) queryInventorySucceededEvent?.Invoke(i); }
		internal static void Purchased(Purchase p) { if (listening) purchaseSucceededEvent?.Invoke(p); }
		internal static void PurchaseFailed(int code, string error) { if (listening) purchaseFailedEvent?.Invoke(code, error); }
	}

	public static class OpenIAB {
		static readonly Dictionary<string, Purchase> _owned = new Dictionary<string, Purchase>();

		// For a test's own call only: the store then answers that the SKU is paid for.
		public static void testMarkOwned(string sku) { _owned[sku] = new Purchase { Sku = sku, DeveloperPayload = "" }; }
		public static void testClearOwned() { _owned.Clear(); }

		public static void mapSku(string sku, string storeName, string storeSku) {}
		public static void init(Options options) { OpenIABEventManager.BillingSupported(); }
		public static void queryInventory() { queryInventory(null); }
		public static void queryInventory(string[] skus) { OpenIABEventManager.InventoryQueried(new Inventory(new Dictionary<string, Purchase>(_owned))); }

		public static void purchaseProduct(string sku, string developerPayload) {
			if (_owned.ContainsKey(sku)) {
				OpenIABEventManager.Purchased(_owned[sku]);
			} else {
				OpenIABEventManager.PurchaseFailed(1, "the store stand-in sells nothing");
			}
		}
	}
}
