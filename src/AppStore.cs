/*
 * Wraps OpenIAB billing in a lazily created singleton that is kept across scene loads, and turns
 * confirmed purchases into AppStoreEvent dispatches on the shared EventManager. init must run
 * first. It adds the OpenIABEventManager object, subscribes the callbacks, maps the full-version
 * SKU to the Google store and starts OpenIAB. purchaseItem and checkPurchases call into OpenIAB,
 * and their results come back later through the callbacks. A successful purchase and an inventory
 * that holds the full version both end in notifyAboutPurchase, and fakePurchase takes that same
 * path without contacting the store.
 */
using UnityEngine;
using OnePF;

public class AppStore: MonoBehaviour {
	private static AppStore instance;
	private static OpenIABEventManager _eventManager;
	/// <summary>
	/// Carries the purchased SKU to listeners; notifyAboutPurchase raises it with type
	/// EVENT_ITEM_PURCHASED.
	/// </summary>
	public class AppStoreEvent : CustomEvent {
		public string itemSKU;
		public AppStoreEvent(string eventType = "") : base(eventType) {}
		/// <summary>
		/// Game registers for this type in its Start, so dispatches with it reach
		/// Game.OnStoreItemPurchased.
		/// </summary>
		public static string EVENT_ITEM_PURCHASED = "event_item_purchased";
	}

	private bool _processingPayment = false;

	public static string 
		SKU_GAME_FULLVERSION = "sku_full_version";
	public static string
		PLAYSTORE_APP_KEY = "YOUR_PLAYSTORE_PUBLIC_KEY";

	/// <summary>
	/// The first call creates the component on a new GameObject that survives scene loads, and
	/// later calls return that same component. It does not call init.
	/// </summary>
	public static AppStore getInstance() {
		if (instance == null) {
			GameObject appStoreObj = new GameObject("AppStore");
			instance = (AppStore)appStoreObj.AddComponent(typeof(AppStore));
			DontDestroyOnLoad(appStoreObj);
		}
		return instance;
	}

	/// <summary>
	/// Listeners cannot tell this from a real purchase, because it uses the same dispatch.
	/// </summary>
	public void fakePurchase(string SKU) {
		notifyAboutPurchase(SKU);
	}

	/// <summary>
	/// If nothing has registered for the purchase type, EventManager logs a warning and the event
	/// is dropped.
	/// </summary>
	private void notifyAboutPurchase(string SKU) {
		AppStoreEvent e = new AppStoreEvent(AppStoreEvent.EVENT_ITEM_PURCHASED);
		e.itemSKU = SKU;
		EventManager.getInstance().dispatchEvent(e);
	}

	public void purchaseItem(string itemSKU) {
		_processingPayment = true;
		// The outcome arrives asynchronously through OnPurchaseSucceded or OnPurchaseFailed.
		OpenIAB.purchaseProduct(itemSKU, string.Empty);
	}

	public void checkPurchases() {
		// Results land in OnQueryInventorySucceeded, which announces the full version if it is
		// owned.
		OpenIAB.queryInventory();
	}

	// Use this for initialization
	void Start () {
	}
	public void init() {
		// Handlers are subscribed before OpenIAB.init so callbacks raised after initialisation
		// find them. init should run once, because each call adds another manager object and
		// another subscription per handler.
		registerEvents();
		OpenIAB.mapSku(SKU_GAME_FULLVERSION, OpenIAB_Android.STORE_GOOGLE, SKU_GAME_FULLVERSION);
		var options = new OnePF.Options();
		options.storeSearchStrategy = SearchStrategy.INSTALLER_THEN_BEST_FIT;
		options.verifyMode = OptionsVerifyMode.VERIFY_ONLY_KNOWN;
		// Inventory is not loaded at setup; OnBillingSupported queries the full-version SKU
		// instead.
		options.checkInventory = false;
		options.availableStoreNames = new string[] {OpenIAB_Android.STORE_GOOGLE};
		options.storeKeys = new System.Collections.Generic.Dictionary<string, string> {
			{OpenIAB_Android.STORE_GOOGLE, PLAYSTORE_APP_KEY}
		};
		OpenIAB.init(options);
	}

	// Update is called once per frame
	void Update () {
	}

	void registerEvents() {
		GameObject appStoreEventMgrObj = new GameObject("AppStoreEventManger");
  		appStoreEventMgrObj.AddComponent(typeof(OpenIABEventManager));
		DontDestroyOnLoad(appStoreEventMgrObj);
		OpenIABEventManager.billingSupportedEvent += OnBillingSupported;
		OpenIABEventManager.billingNotSupportedEvent += OnBillingNotSupported;
		OpenIABEventManager.queryInventorySucceededEvent += OnQueryInventorySucceeded;
		OpenIABEventManager.queryInventoryFailedEvent += OnQueryInventoryFailed;
		OpenIABEventManager.purchaseSucceededEvent += OnPurchaseSucceded;
		OpenIABEventManager.purchaseFailedEvent += OnPurchaseFailed;
		OpenIABEventManager.consumePurchaseSucceededEvent += OnConsumePurchaseSucceeded;
		OpenIABEventManager.consumePurchaseFailedEvent += OnConsumePurchaseFailed;
		OpenIABEventManager.transactionRestoredEvent += OnTransactionRestored;
		OpenIABEventManager.restoreSucceededEvent += OnRestoreSucceeded;
		OpenIABEventManager.restoreFailedEvent += OnRestoreFailed;
	}
	/// <summary>
	/// The OpenIAB events are static and outlive this component, so every handler is unsubscribed
	/// when it is destroyed.
	/// </summary>
	void removeEvents() {
		if (_eventManager) {
			Destroy(_eventManager);
		}
		OpenIABEventManager.billingSupportedEvent -= OnBillingSupported;
		OpenIABEventManager.billingNotSupportedEvent -= OnBillingNotSupported;
		OpenIABEventManager.queryInventorySucceededEvent -= OnQueryInventorySucceeded;
		OpenIABEventManager.queryInventoryFailedEvent -= OnQueryInventoryFailed;
		OpenIABEventManager.purchaseSucceededEvent -= OnPurchaseSucceded;
		OpenIABEventManager.purchaseFailedEvent -= OnPurchaseFailed;
		OpenIABEventManager.consumePurchaseSucceededEvent -= OnConsumePurchaseSucceeded;
		OpenIABEventManager.consumePurchaseFailedEvent -= OnConsumePurchaseFailed;
		OpenIABEventManager.transactionRestoredEvent -= OnTransactionRestored;
		OpenIABEventManager.restoreSucceededEvent -= OnRestoreSucceeded;
		OpenIABEventManager.restoreFailedEvent -= OnRestoreFailed;	
	}
	void OnDestroy() {
		removeEvents();
	}

	private bool VerifyDeveloperPayload(string developerPayload) {
		// Verify the developer payload of the purchase
		return true;
	}
	/// <summary>
	/// Once billing is available, the full-version SKU is queried so an earlier purchase is
	/// restored.
	/// </summary>
	private void OnBillingSupported() {
		Debug.Log("Billing is supported");
		OpenIAB.queryInventory(new string[] { SKU_GAME_FULLVERSION });
	}
	private void OnBillingNotSupported(string error) {
		Debug.Log("Billing not supported: " + error);
	}
	private void OnQueryInventorySucceeded(Inventory inventory) {
		Debug.Log("Query inventory succeeded: " + inventory);
		Purchase full = inventory.GetPurchase(SKU_GAME_FULLVERSION);
		// A null purchase counts as not owned; an owned purchase must also pass
		// VerifyDeveloperPayload.
		bool hasFull = (full != null) && VerifyDeveloperPayload(full.DeveloperPayload);
		Debug.Log("User " + (hasFull ? "HAS" : "DOES NOT HAVE") + " full version");
		if (hasFull) {
			notifyAboutPurchase(SKU_GAME_FULLVERSION);
		}
	}
	private void OnQueryInventoryFailed(string error) {
		Debug.Log("Query inventory failed: " + error);
	}
	/// <summary>
	/// Only a purchase that passes VerifyDeveloperPayload is announced and clears
	/// _processingPayment.
	/// </summary>
	private void OnPurchaseSucceded(Purchase purchase) {
		Debug.Log("Purchase succeded: " + purchase.Sku + "; Payload: " +
			purchase.DeveloperPayload);
		
		// Check if purchase is not fake
		if (!VerifyDeveloperPayload(purchase.DeveloperPayload)) {
			return;
		}
		notifyAboutPurchase(purchase.Sku);		
		_processingPayment = false;
	}
	private void OnPurchaseFailed(int errorCode, string error) {
		Debug.Log("Purchase failed: " + error);
		_processingPayment = false;
	}

	#region Consume
	private void OnConsumePurchaseSucceeded (Purchase purchase) {
		Debug.Log("Consume purchase succeded: " + purchase);
		_processingPayment = false;
	}
	
	private void OnConsumePurchaseFailed(string error) {
		Debug.Log("Consume purchase failed: " + error);
		_processingPayment = false;
	}
	#endregion


	#region Restore

	/// <summary>
	/// The restore callbacks only log; restored SKUs are not dispatched as purchases.
	/// </summary>
	private void OnTransactionRestored (string sku) {
		Debug.Log("Transaction restored: "+sku);
	}
	private void OnRestoreSucceeded() {
		Debug.Log("Transactions restored successfully");
	}
	private void OnRestoreFailed(string error) {
		Debug.Log("Transaction restore failed: " + error);
	}

	#endregion
} 
