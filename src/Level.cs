/*
 * Sets up and runs a play session. Start picks the train look from Game.playerType and builds a
 * property table from Game.levelIndex. It then applies that table to lighting, skybox, background,
 * music, ground, terrain and turbo mode. Each frame it reads the Player distance to spawn level
 * end zones and to count kilometres into PlayerPrefs. Tutorial and level end screens go through
 * showTutorialScreen, which pauses time and records shown ids in tutorialsChecklist. Public
 * callbacks pause, resume, restart, advance or leave the level.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Level : MonoBehaviour {
	
	private static Level instance;
	
	public Sprite[] playerSprites;
	public Dictionary<string, object> properties = null;
	
	public GameObject background;
	public GameObject player;
	public GameObject mainCamera;
	public GameObject world;
	public Canvas mainCanvas;
	
	public GameObject pauseMenu;
	
	public float totalPlayerDistance = 0f;
	public float levelEndDistance = 2.0f;
	
	public Dictionary<string,bool> tutorialsChecklist = new Dictionary<string, bool>();

	/// <summary>
	/// Returns the registered Level. When none has registered yet, it creates a bare GameObject
	/// with one and runs its Start at once.
	/// </summary>
	public static Level current()
	{
		if(instance == null) {	
			GameObject go = new GameObject("Level");
			instance = go.AddComponent(typeof(Level)) as Level;
            instance.Start();
		}
		return instance;
	}
	
	private float _lastEndzoneAt = 0;
	private float _lastKilometerMark = 0;
	
	void Start() {
		// The first Level to start becomes the shared instance; later ones leave the existing one
		// in place.
		if(!instance) {
			instance = this;
		}
		
		// Every level begins in tutorial mode, which GameEntity.showTutorial requires before it
		// shows anything.
		Game.getInstance().tutorialMode = true;
		
		Game.getInstance().mainGui = mainCanvas.gameObject;
		
		AudioListener.pause = false;
		
		int levelIndex = Game.getInstance().levelIndex;
		int playerType = Game.getInstance().playerType;
		
		if(Application.isEditor) {

		}
		
		Dictionary<string,object> trainDesc = new Dictionary<string, object>();
		trainDesc["Sprites"] = playerSprites;
		trainDesc["SpriteId"] = playerType;
		trainDesc["ChimneyPos"] = new Vector2(0f,0f);
		
		// ChimneyPos is an offset chosen per train type; a type other than 0 to 3 keeps (0,0).
		switch(playerType) {
		case 0:
			trainDesc["ChimneyPos"] = new Vector2(5.2f,2.8f);
			break;
		case 1:
			trainDesc["ChimneyPos"] = new Vector2(6f,2.7f);
			break;
		case 2:
			trainDesc["ChimneyPos"] = new Vector2(6.6f,2.47f);
			break;
		case 3:
			trainDesc["ChimneyPos"] = new Vector2(4.7f,2.9f);
			break;
		}
		loadPlayer(trainDesc);
		
		// The defaults describe level 0. The switch below only overwrites keys for levels 1 to 3,
		// and any other index keeps the defaults.
		properties = new Dictionary<string,object>();
		
		properties["Light"] = 0.85f;
		properties["Skybox"] = "Skybox_SnowyDay";
		properties["Background"] = "Background_SnowyDay";
		properties["Music"] = "Music_JingleBells";
		properties["Intro"] = "TUTORIAL_01";
		properties["Ground"] = "Ground_Snow";
		properties["Terrain"] = new Vector2(-5f, 5f);
		
		switch(levelIndex) {
		case 0:
			break;
		case 1:
			properties["Light"] = 0.2f;
			properties["Skybox"] = "Skybox_StarryNight";
			properties["Background"] = "Background_StarryNight";
			properties["BackgroundTiling"] = new Vector2(6f, 1f);
			properties["Music"] = "Music_SilentNight";
			properties["Ground"] = "Ground_SnowNight";
			properties["Intro"] = "TUTORIAL_02";
			break;
		case 2:
			properties["Skybox"] = "Skybox_SnowyDay";
			properties["Background"] = "Background_Alps";
			properties["Music"] = "Music_OldLangSyne";
			properties["Ground"] = "Ground_Rock";
			properties["Terrain"] = new Vector2(-10f, 20f);
			properties["TurboMode"] = true;
			properties["Intro"] = "TUTORIAL_03";
			break;
		case 3:
			properties["Skybox"] = "Skybox_SnowyDay";
			properties["Background"] = "Background_NorthPole";
			properties["Music"] = "Music_Hark";
			properties["Ground"] = "Ground_Candystick";
			properties["Terrain"] = new Vector2(-5f, 5f);
			properties["Intro"] = "TUTORIAL_04";
			break;
		}

		// Time is resumed before the description is applied because the Intro tutorial pauses it
		// again. In the other order the intro would not freeze the game.
		resume();
		
		loadLevelFromDescription(properties);
	}

	void OnLevelWasLoaded() {
		Debug.Log("LEVEL LOADED");
	}

	void Update()
	{
		checkProgress();
	}
	
	private void checkProgress() {
		float totalDistance = player.GetComponent<Player>().getTotalDistance();
		
		// A new end zone is spawned for every levelEndDistance travelled, measured from the last
		// zone. With 2.0, zones come at 2.0, 4.0 and so on.
		if(totalDistance - _lastEndzoneAt >= levelEndDistance)
		{
			Debug.Log("Level End Zone");
			_lastEndzoneAt = totalDistance;
			world.GetComponent<World>().createLevelEndZone();
		}
		
		// Whenever the whole-number distance rises, the lifetime total in PlayerPrefs grows by
		// one. Going from 2.9 to 3.0 raises it once.
		int distanceKM = Mathf.FloorToInt(totalDistance);
		
		if(distanceKM > _lastKilometerMark) {
			int totalKm = PlayerPrefs.GetInt(Game.PREFS_TOTAL_DISTANCE, 0) + 1;
			PlayerPrefs.SetInt(Game.PREFS_TOTAL_DISTANCE, totalKm);
			_lastKilometerMark = distanceKM;
		}
	}

	public void OnLevelEndReached(GameObject trigger)
	{
		// The train is braked and the level end screen is shown with check off, so it appears at
		// every end zone reached, not just the first.
		player.GetComponent<TrainControls>().onEmergencyBreak(1);
		string specialId = "TUTORIAL_LEVELEND";
		showTutorialScreen(specialId, trigger, "LevelEndScreen", false);
	}
    
	public void OnResumeLevel()
	{
		resume();
	}
	
	public void OnNextLevel()
	{
		Game.getInstance().loadLevel(Game.getInstance().levelIndex + 1);
	}
	
	public void OnRestartLevel()
	{
		Game.getInstance().reloadLevel();
	}
	
	private void loadLevelFromDescription(Dictionary<string,object> lvl)
	{
		// Light, Skybox, Background and Music are read directly and must be present; Start always
		// sets them. The remaining keys are optional.
		setLightBrightness((float)lvl["Light"]);
		setSkybox((string)lvl["Skybox"]);
		setBackground((string)lvl["Background"]);
		setMusic((string)lvl["Music"]);
		if(lvl.ContainsKey("Intro")) {
			showTutorialScreen((string)lvl["Intro"]);
		}
		if(lvl.ContainsKey("Ground")) {
			setWorldGround((string)lvl["Ground"]);
		}
		if(lvl.ContainsKey("Terrain")) {
			setWorldTerrain((Vector2)lvl["Terrain"]);
		}
		if(lvl.ContainsKey("BackgroundTiling") && background) {
			background.renderer.material.mainTextureScale = (Vector2)lvl["BackgroundTiling"];
		}
		if(lvl.ContainsKey("TurboMode")) {
			player.GetComponent<TrainControls>().turbo = (bool)lvl["TurboMode"];
		}
	}
	
	/// <summary>
	/// With check on, an id already in tutorialsChecklist is not shown again and its stored value
	/// is returned. Otherwise the id is recorded as false and the screen opens when TextManager has
	/// text for it. A null text shows nothing but still records the id. This path returns false,
	/// which GameEntity stores as its done flag.
	/// </summary>
	public bool showTutorialScreen(string tutorialId, GameObject listener = null, string screenPrefab = "TutorialScreen", bool check = true)
	{
		if(check) {
			if(tutorialsChecklist.ContainsKey(tutorialId)) {
				return tutorialsChecklist[tutorialId];
			}
		}
		
		tutorialsChecklist[tutorialId] = false;
		
		string text = TextManager.GetInstance().GetText(tutorialId);
		
		if(text != null) {
			showTutorialScreenWithText(text, tutorialId, listener, screenPrefab);
		}

		return false;
	}
	
	private void showTutorialScreenWithText(string text, string id, GameObject listener = null, string screenPrefab = "TutorialScreen") {
		// Time stays frozen while the screen is up, until something calls resume.
		pause();
		
		GameObject screenObject = Instantiate(Resources.Load(screenPrefab), new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
		
		Tutorial tutorial = screenObject.GetComponent<Tutorial>();
		tutorial.tutorialId = id;
		tutorial.listener = listener;
		tutorial.setTutorialText(text);
		
		
		// Parented to the main canvas at unit scale, then centred using screen pixel coordinates.
		screenObject.transform.SetParent(mainCanvas.transform);
		screenObject.transform.localScale = new Vector3(1f, 1f, 1f);
		
		screenObject.transform.position = new Vector3(Screen.width / 2, Screen.height / 2, 0);
	}
	
	public void pause()
	{
		// A timeScale of 0 stops physics and time-based movement, but Update still runs.
		Time.timeScale = 0f;
	}
	
	public void resume()
	{
		Time.timeScale = 1f;
	}

	private void loadPlayer (Dictionary<string,object> desc)
	{
		if(player)
		{
			player.GetComponent<TrainControls>().initFromDescription(desc);
		}
	}
	
	private void setWorldTerrain(Vector2 heights)
	{
		if(world)
		{
			world.GetComponent<World>().setTerrainHeights(heights.x, heights.y);
		}
	}
	
	private void setWorldGround(string res)
	{
		if(world)
		{
			world.GetComponent<World>().setGroundMaterial(res);
		}
	}
	
	private void setSkybox(string res)
	{
		if(mainCamera)
		{
			Texture2D tex2D = (Texture2D)Resources.Load(
				resPath(res), typeof(Texture2D)
			);
			mainCamera.GetComponent<Skybox>().material.mainTexture = tex2D;	
		}
	}
	
	private void setBackground(string res)
	{
		if(background)
		{
			Texture2D tex2D = (Texture2D)Resources.Load(
				resPath(res), typeof(Texture2D)
			);
			// sharedMaterial changes the material asset itself, so every renderer using it gets
			// the new texture.
			background.renderer.sharedMaterial.mainTexture = tex2D;
		}
	}
	
	private void setMusic(string res)
	{
		if(player)
		{
			AudioClip clip = (AudioClip)Resources.Load(resPath(res), typeof(AudioClip));
			AudioSource music = player.GetComponent<TrainControls>().musicAudio;
			music.clip = clip;
			music.loop = true;
			music.Play();
		}
	}
	
	private void setLightBrightness(float val)
	{
		if(world)
		{
		   // The brightness reaches the world's material as the shader float _LightFactor.
		   world.renderer.material.SetFloat("_LightFactor", val);
		}
	}
	
	/// <summary>
	/// Resource names are used unchanged as Resources.Load paths.
	/// </summary>
	private string resPath(string res) {
		return res;
	}

	public void onResumeGame()
	{
		resume();
		AudioListener.pause = false;
		pauseMenu.SetActive(false);
	}
	
	public void onPauseGame()
	{
		// Pausing also silences all audio through AudioListener; onResumeGame undoes both and
		// hides the menu.
		pause();
		AudioListener.pause = true;
		pauseMenu.SetActive(true);
	}

	public void onLeaveGame()
	{
		leaveGame();
	}
	
	public void leaveGame()
	{
		// Skips the call while a scene load is already in progress.
		if(!Application.isLoadingLevel)
		{
			Application.LoadLevel("Menu");
		}
	}
}
