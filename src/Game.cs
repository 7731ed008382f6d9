/*
 * Holds a persistent game singleton that picks the text language, stores the chosen level index
 * and gates levels above 0 behind the full version. Start registers OnStoreItemPurchased with
 * EventManager and initialises AppStore. A purchased full-version SKU is saved in PlayerPrefs,
 * where isFullVersion reads it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Game : MonoBehaviour {
	private static Game instance = null;
	public static string PREFS_TOTAL_PASSENGERS = "totalpassengers";
	public static string PREFS_TOTAL_DISTANCE = "totaldistance";
	public static string PREFS_FULL_VERSION = "fullversion";
	public int levelIndex = 0;
	public int playerType = 0;
	public string fallbackLanguage = "en";

	public int numberOfLevels { get {return 4;} }

	public bool tutorialMode = true;

	public GameObject mainGui;

	/// <summary>
	/// Start is invoked directly so a new instance is set up before it is returned.
	/// </summary>
	public static Game getInstance() {
		if (instance == null) {
			GameObject gameObj = new GameObject("Game");
			instance = (Game)gameObj.AddComponent(typeof(Game));
			instance.Start();
		}
		return instance;
	}

	bool _checkedStore = false;

	/// <summary>
	/// Languages missing here fall back to fallbackLanguage, and Belarusian gets the Russian text.
	/// </summary>
	public static Dictionary<string, string> langCodeMapping = new Dictionary<string, string> () {
			{"English", "en"},
			{"German", "de"},
			{"Russian", "ru"},
			{"Belarusian", "ru"},
	};

	void Start () {
		if (!instance) {
			instance = this;
		}
		DontDestroyOnLoad(this);

		if (Application.isEditor) {
			// In the editor every saved pref, including the full-version flag, is wiped on each
			// run.
			PlayerPrefs.DeleteAll();
		}
		loadLanguage();

		EventManager.getInstance().addEventListener(AppStore.AppStoreEvent.EVENT_ITEM_PURCHASED, gameObject, "OnStoreItemPurchased");
		AppStore appstore = AppStore.getInstance();
		appstore.init();
	}

	void OnLevelWasLoaded() {
		Debug.Log("LEVEL LOADED");
	}

	public void loadLanguage() {
		string lang = getSystemLanguage();
		Debug.Log("System Language: " + lang);
		string langCode = getLanguageCodeFromLanguage(lang);
		Debug.Log("Language Code: " + langCode);

		if (Application.isEditor) {
			langCode = "ru";
		}

		TextManager.GetInstance().LoadLanguage(langCode);
	}

	public string getSystemLanguage() {
		return Application.systemLanguage.ToString();
	}

	public string getLanguageCodeFromLanguage(string lang) {
		if (langCodeMapping.ContainsKey(lang)) {
			// There is a mapping for the system language to a Language
			return langCodeMapping[lang];
		}
		else {
			return fallbackLanguage;
		}
	}

	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// With no stored key, the first call starts an inventory query whose result arrives later, and
	/// the call still returns false.
	/// </summary>
	public bool isFullVersion() {
		if (PlayerPrefs.HasKey(PREFS_FULL_VERSION)) {
			return (PlayerPrefs.GetInt(PREFS_FULL_VERSION) == 1) ? true : false;
		}
		if (!_checkedStore) {
			AppStore.getInstance().checkPurchases();
			_checkedStore = true;
		}
		return false;
	}

	public bool checkDLCPermission(int resIdx, Func<bool, bool> callback) {
		// Indices 0 and below are always allowed; the callback's return value is passed back.
		if (resIdx > 0 && !isFullVersion()) {
			return callback.Invoke(false);
		}
		return callback.Invoke(true);
	}

	public void OnStoreItemPurchased(AppStore.AppStoreEvent evt) {
		if (evt.itemSKU == AppStore.SKU_GAME_FULLVERSION) {
			Debug.Log("Full Version Unlocked");
			PlayerPrefs.SetInt(PREFS_FULL_VERSION, 1);
		}
	}

	public void reloadLevel() {
		if (!Application.isLoadingLevel) {
			Application.LoadLevel("Level");
		}
	}

	public void loadLevel(int idx) {
		// Indices at or beyond 4 are ignored. Index 2 without the full version shows the promo
		// instead of loading.
		if (idx < getInstance().numberOfLevels) {
			getInstance().checkDLCPermission(idx, delegate(bool success) {
				if (success) {
					_loadLevelUnchecked(idx);
				}
				else {
					showPromo();
				}
				return true;
			});
		}
	}

	private void _loadLevelUnchecked(int idx) {
		getInstance().levelIndex = idx;
		if (!Application.isLoadingLevel) {
			Application.LoadLevel("Level");
		}
	}

	private void showPromo() {
		// Instantiates the PromoScreen resource under mainGui at unit scale and centres it at half
		// the screen size.
		GameObject dlcPromo = Instantiate(Resources.Load("PromoScreen"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
		dlcPromo.transform.SetParent(mainGui.transform);
		dlcPromo.transform.localScale = new Vector3(1f, 1f, 1f);
		dlcPromo.transform.position = new Vector3(Screen.width / 2, Screen.height / 2, 0);
	}
}
