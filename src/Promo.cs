/*
 * Promo screen with buy and dismiss buttons. Dismissing notifies the listener through
 * OnPromoDismissed and destroys the screen, and a full version purchase event dismisses it the
 * same way.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class Promo : MonoBehaviour {

	public GameObject listener;
	
	public Button buyButton;
	public Button dismissButton;
	
	void Start () {
		buyButton.onClick.AddListener(() => {onBuy(); });
		dismissButton.onClick.AddListener(() => {onDismiss(); });
		EventManager.getInstance().addEventListener(AppStore.AppStoreEvent.EVENT_ITEM_PURCHASED, gameObject, "OnStoreItemPurchased");
	}
	
	void Update () {
	
	}
	
	public void onDismiss() {
		if(listener) {
			listener.SendMessage("OnPromoDismissed", this);
		}
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Mobile builds make a real purchase and the editor calls fakePurchase; other platforms do
	/// nothing.
	/// </summary>
	public void onBuy() {
		//show buy screen for in-app purchase
		if(Application.isMobilePlatform) {
			AppStore.getInstance().purchaseItem(AppStore.SKU_GAME_FULLVERSION);
		} else if(Application.isEditor) {
			AppStore.getInstance().fakePurchase(AppStore.SKU_GAME_FULLVERSION);
		}
	}
	
	public void OnStoreItemPurchased(AppStore.AppStoreEvent evt)
	{
		if(evt.itemSKU == AppStore.SKU_GAME_FULLVERSION)
		{
			onDismiss();
		}
	}
}
