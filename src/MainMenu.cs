/*
 * Runs the main menu as a set of canvases of which only one is active, switched by index. The
 * start button opens screen 1, an allowed level choice opens screen 2, and an allowed player
 * choice opens screen 3 and loads the Level scene. Both choices are checked through
 * Game.checkDLCPermission and stored on Game only when allowed. Refused choices open a promo
 * screen over the current canvas. A full version purchase event refreshes every DLC object and the
 * version indicator.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour {
	
	public Image versionIndicator;
	
	public Canvas[] screens;
	
	private int _activeScreenIndex = 0;
	private Canvas _activeScreen;
	private Canvas _prevScreen;

	void Start () {
		for(int i = 0; i < screens.Length; i++)
		{
			toggleScreenOn(screens[i], false);
		}
		
		switchScreen(0);
		EventManager.getInstance().addEventListener(AppStore.AppStoreEvent.EVENT_ITEM_PURCHASED, gameObject, "OnStoreItemPurchased");
		
		refreshUI();
	}
	
	void Update () {
	}
	
	private void toggleScreenOn(Canvas screen, bool on)
	{
		screen.gameObject.SetActive(on);
	}
	
	private void switchScreen(int idx)
	{
		// Out-of-range indices are ignored, so the current screen stays shown.
		if(idx < 0 || idx >= screens.Length) {
			return;
		}
		_activeScreenIndex = idx;
		_switchScreen(screens[idx]);
	}
	
	private void _switchScreen(Canvas screen, Canvas prevScreen = null) {
		if(_activeScreen) {
			toggleScreenOn(_activeScreen, false);
			// The given prevScreen is remembered when one is passed; otherwise the screen being
			// hidden is remembered.
			_prevScreen = (prevScreen != null)? prevScreen : _activeScreen;
		}
		toggleScreenOn(screen, true);
		_activeScreen = screen;
	}
	
	public void onStartButton()
	{
		switchScreen(1);
	}
	
	public void onMenuBack(int nextIdx)
	{
		switchScreen(nextIdx);
	}
	
	public void onLevelSelect(int idx)
	{
		Game.getInstance().checkDLCPermission(idx, delegate(bool success) {
			if(success) {
				Game.getInstance().levelIndex = idx;
				switchScreen(2);
			} else {
				//player needs to buy
				//show DLC promo screen
				showPromo();
			}
			return true;
		});
	}
	
	public void onPlayerSelect(int idx)
	{
		// The player index goes through the same permission check as levels. The scene loads only
		// after screen 3 is shown and only when no other load is running.
		Game.getInstance().checkDLCPermission(idx, delegate(bool success) {
			if(success) {
				Game.getInstance().playerType = idx;
				if(!Application.isLoadingLevel)
				{
					switchScreen(3);
					Application.LoadLevel("Level");
				}
			} else {
				//player needs to buy
				//show DLC promo screen
				showPromo();
			}
			return true;
		});
	}
	
	private void showPromo()
	{
		GameObject promoScreen = Instantiate(Resources.Load("PromoScreen"), new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
		
		promoScreen.transform.SetParent(_activeScreen.transform);
		promoScreen.transform.localScale = new Vector3(1f, 1f, 1f);
		
		promoScreen.transform.position = new Vector3(Screen.width / 2, Screen.height / 2, 0);
	}
	
	public void OnStoreItemPurchased(AppStore.AppStoreEvent evt)
	{
		if(evt.itemSKU == AppStore.SKU_GAME_FULLVERSION)
		{
			Debug.Log("Updating DLC");
			DLC[] dlcs = FindObjectsOfType(typeof(DLC)) as DLC[];
			foreach(DLC d in dlcs) {
				d.refresh();
			}
		}
		
		refreshUI();
	}
	
	private void refreshUI()
	{
		if(versionIndicator)
		{
			// Hidden first and shown again only for the full version.
			versionIndicator.gameObject.SetActive(false);
			if(Game.getInstance().isFullVersion())
			{
				versionIndicator.gameObject.SetActive(true);
			}
		}
	}
	
	public void onVisitHomepage()
	{
		Application.OpenURL("https://www.facebook.com/examplegamepage");
	}
}
