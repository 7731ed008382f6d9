/*
 * Drives the game through the host's scripted input to check level play. Each test launches on the
 * title screen, picks a level and a train, then steers by text commands such as clicks, frame
 * counts, taps and contacts. Results are read back from found objects, saved prefs and the
 * engine's draw list. Time.timeScale shows when a screen holds play, and Shown gives the tutorial
 * or station text on display, or null. MoveTrain places the train directly, so distance rules can
 * be checked at exact positions on either side of a threshold.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LevelTests : PlayTest {
	/// <summary>
	/// Null when no object named TutorialText is live, so a null result means no tutorial or
	/// station screen is up; otherwise the text its Text component holds.
	/// </summary>
	static string Shown() {
		GameObject text = Find("TutorialText");
		return text ? text.GetComponent<Text>().text : null;
	}

	/// <summary>
	/// Each row gives the level index, the train index, the expected _LightFactor, the skybox,
	/// background, music and ground texture names, the band the ground's vertex heights must stay
	/// in, and the chimney smoke's local x.
	/// </summary>
	[Theory]
	[InlineData(0, 0, 0.85f, "Skybox_SnowyDay", "Background_SnowyDay", "Music_JingleBells", "Ground_Snow", -5f, 5f, 5.2f)]
	[InlineData(1, 1, 0.2f, "Skybox_StarryNight", "Background_StarryNight", "Music_SilentNight", "Ground_SnowNight", -5f, 5f, 6f)]
	[InlineData(2, 2, 0.85f, "Skybox_SnowyDay", "Background_Alps", "Music_OldLangSyne", "Ground_Rock", -10f, 20f, 6.6f)]
	[InlineData(3, 3, 0.85f, "Skybox_SnowyDay", "Background_NorthPole", "Music_Hark", "Ground_Candystick", -5f, 5f, 4.7f)]
	public void LevelStartAppliesItsDescription(int levelIdx, int train, float light, string skybox, string background, string music, string ground, float min, float max, float chimneyX) {
		// Unpaid, a locked level opens the promo instead of train select, so the game is
		// relaunched with the store answering paid before any row picks its level.
		RelaunchPaid();
		Do("click Start", "click Level" + levelIdx, "click Train" + train, "frames 1");
		Level level = Get<Level>("Level");
		// Each level opens with its own intro, keyed by its one-based number: level 2 gives
		// TUTORIAL_03, and play stays at a time scale of 0 until it is dismissed.
		Assert.Equal(TextManager.GetInstance().GetText("TUTORIAL_0" + (levelIdx + 1)), Shown());
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(light, level.world.renderer.material.GetFloat("_LightFactor"));
		Assert.Equal(skybox, Get<Skybox>("Camera").material.mainTexture.name);
		Assert.Equal(background, level.background.renderer.sharedMaterial.mainTexture.name);
		// Only level 1 tiles its background six times across; the others keep a 1 by 1 scale.
		Assert.Equal(levelIdx == 1 ? new Vector2(6f, 1f) : new Vector2(1f, 1f), level.background.renderer.material.mainTextureScale);
		AudioSource musicAudio = Train.GetComponent<TrainControls>().musicAudio;
		Assert.True(musicAudio.isPlaying && musicAudio.loop);
		Assert.Equal(music, musicAudio.clip.name);
		Assert.Equal(levelIdx == 2, Train.GetComponent<TrainControls>().turbo);
		Assert.Same(level.playerSprites[train], Train.GetComponent<SpriteRenderer>().sprite);
		Assert.Equal(chimneyX, Find("ChimneySmoke").transform.localPosition.x);

		// The ground is several objects all named Ground, so every live one is gathered, not just
		// the one Find returns.
		Mesh[] pieces = Engine.Live().Where(o => o.name == "Ground").Select(o => o.GetComponent<MeshFilter>().mesh).ToArray();
		Assert.NotEmpty(pieces);
		Assert.Equal(ground, Find("Ground").renderer.sharedMaterial.mainTexture.name);
		// At least one vertex must rise above the middle of the band, so ground lying flat at the
		// bottom fails: for level 2 the band is -10 to 20 and the middle is 5.
		Assert.Contains(pieces.SelectMany(m => m.vertices), v => v.y > (min + max) / 2);
		foreach(Mesh mesh in pieces) {
			Assert.All(mesh.vertices, v => Assert.InRange(v.y, min, max));
			// Each piece's triangle list must be exactly what Triangulator gives for its vertices,
			// in the same order, and must not be empty.
			Assert.Equal(Triangulator.TriangulatePolygon(mesh.vertices), mesh.triangles);
			Assert.NotEmpty(mesh.triangles);
		}
	}

	[Fact]
	public void TutorialPausesUntilDismissed() {
		Do("click Start", "click Level0", "click Train0", "frames 1");
		Assert.Equal("Hold the throttle to drive. Tap passengers to pick them up.", Shown());
		// With the time scale at 0, ten frames of throttle leave the train at x 0.
		Do("click Throttle", "frames 10");
		Assert.Equal(0f, Train.transform.position.x);
		Do("click OK");
		Assert.Null(Shown());
		Assert.Equal(1f, Time.timeScale);
		// Dismissing marks the key as shown in the level's checklist; a later request for that key
		// still returns true.
		Assert.True(Level.current().tutorialsChecklist["TUTORIAL_01"]);
		Assert.True(Level.current().showTutorialScreen("TUTORIAL_01"));

		// A key with no text shows no screen and, a frame later, play still runs at full speed.
		Level.current().showTutorialScreen("NO_SUCH_TEXT");
		Engine.Frame();
		Assert.Null(Shown());
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void EntityTutorialShowsOnceThenItsWarning() {
		Play(0, 0);
		Texture warning = Get<Animal>("Reindeer").warningSignImage;
		// The animal's tutorial fires between 599 and 601.
		MoveTrain(599f);
		Assert.Null(Shown());
		MoveTrain(601f);
		Assert.Equal("An animal on the line! Blow the whistle to scare it off.", Shown());
		// While that tutorial is up, the animal's warning sign is not drawn even at 760; it is
		// drawn once OK is clicked, and back at 740 it is not.
		MoveTrain(760f);
		Assert.DoesNotContain(warning, Engine.drawn);
		Do("click OK");
		Assert.Null(Shown());
		Assert.Contains(warning, Engine.drawn);
		MoveTrain(740f);
		Assert.Null(Shown());
		Assert.DoesNotContain(warning, Engine.drawn);
	}

	[Fact]
	public void ThrottleDrivesAndTheBrakeStops() {
		Play(0, 0);
		Do("click Throttle", "frames 100");
		float x = Train.transform.position.x;
		Assert.True(x > 10f);
		// The label shows x times 0.005 as kilometres with two decimals, so 1000 units read 5.00
		// km.
		Assert.Equal((x * 0.005f).ToString("F2") + " km", Get<Text>("Kilometers").text);
		Do("click Brake", "frames 20");
		Assert.Equal(x, Train.transform.position.x, 0.5f);
		// The saved total goes from 0 to 1 as the train passes 200 units, the first kilometre, but
		// the jump from 201 to 1000 adds only one more, though it covers four more kilometres.
		MoveTrain(199f);
		Assert.Equal(0, PlayerPrefs.GetInt(Game.PREFS_TOTAL_DISTANCE));
		MoveTrain(201f);
		Assert.Equal(1, PlayerPrefs.GetInt(Game.PREFS_TOTAL_DISTANCE));
		MoveTrain(1000f);
		Assert.Equal("5.00 km", Get<Text>("Kilometers").text);
		Assert.Equal(2, PlayerPrefs.GetInt(Game.PREFS_TOTAL_DISTANCE));
	}

	[Fact]
	public void TurboDrivesFaster() {
		float[] driven = new float[3];
		// Results are stored by level index, so driven[1] stays 0.
		foreach(int level in new[] { 0, 2 }) {
			RelaunchPaid();
			Play(level, 0);
			// From 450, even the faster run ends by 580, below 601, where level 0's animal
			// tutorial comes up and pauses play.
			MoveTrain(450f);
			Do("click Throttle", "frames 200");
			driven[level] = Train.transform.position.x - 450f;
		}
		Assert.InRange(driven[0], 60f, 80f);
		Assert.InRange(driven[2], 110f, 130f);
	}

	[Fact]
	public void EndZoneEvery2KmOpensTheLevelEndScreen() {
		Play(0, 0);
		Do("tap WaitingPassenger");
		// The end zone appears between 399 and 401, which is 2 km, and it is placed ahead of the
		// train.
		MoveTrain(399f);
		Assert.Null(Find("LevelEnd(Clone)"));
		MoveTrain(401f);
		Assert.True(Find("LevelEnd(Clone)").transform.position.x > 401f);
		Do("click Throttle", "frames 5", "contact LevelEnd(Clone) Train");
		Assert.Equal("Station reached! Go on, or ride to the next level?", Shown());
		Assert.Equal(0f, Time.timeScale);
		float x = Train.transform.position.x;
		// After Continue, play runs again, but the throttle pressed before the stop no longer
		// moves the train.
		Do("click Continue", "frames 5");
		Assert.Null(Shown());
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(x, Train.transform.position.x);
		// A second contact with the same end zone opens nothing; a tap reopens the screen.
		Do("contact LevelEnd(Clone) Train");
		Assert.Null(Shown());
		Do("tap LevelEnd(Clone)");
		Assert.NotNull(Shown());
		Do("click NextLevel");
		Assert.Equal(Get<Level>("Level").mainCanvas.transform, Find("PromoScreen(Clone)").transform.parent);

		Pay();
		Do("click Buy");
		Assert.Equal(1, PlayerPrefs.GetInt(Game.PREFS_FULL_VERSION));
		Assert.Null(Find("PromoScreen(Clone)"));
		// At 801, the 4 km mark, a second end zone joins the first, and Next Level, now paid,
		// loads level 1 with its night intro.
		MoveTrain(801f);
		Do("click OK");
		Assert.Equal(2, Engine.Live().Count(o => o.name == "LevelEnd(Clone)"));
		Do("tap LevelEnd(Clone)", "click NextLevel", "frames 1");
		Assert.Equal(1, Game.getInstance().levelIndex);
		Assert.Equal("Night has fallen. Watch the line by starlight.", Shown());
	}

	[Fact]
	public void NextLevelOnTheLastLevelLoadsNothing() {
		RelaunchPaid();
		Play(3, 0);
		MoveTrain(401f);
		Level last = Get<Level>("Level");
		Do("tap LevelEnd(Clone)", "click NextLevel", "frames 1");
		Assert.Equal(3, Game.getInstance().levelIndex);
		// The old Level is still alive, so nothing was loaded in its place.
		Assert.True(last);
	}

	[Fact]
	public void TappedPassengerIsPickedUpUnderItsArrow() {
		Play(0, 0);
		Assert.Equal(0, PlayerPrefs.GetInt(Game.PREFS_TOTAL_PASSENGERS));
		GameObject passenger = Find("Passenger");
		GameObject arrow = passenger.transform.GetChild(0).gameObject;
		HashSet<float> heights = new HashSet<float>();
		// Three samples taken 13 frames apart show that the arrow keeps the passenger's x, stays 2
		// to 3 units above it and is at a different height each time.
		for(int i = 0; i < 3; i++) {
			Do("frames 13");
			Assert.Equal(passenger.transform.position.x, arrow.transform.position.x);
			Assert.InRange(arrow.transform.position.y - passenger.transform.position.y, 2f, 3f);
			heights.Add(arrow.transform.position.y);
		}
		Assert.Equal(3, heights.Count);
		// A tap counts the passenger on the label and in the saved total, plays Pickup, and
		// destroys both the passenger and its arrow.
		Do("tap Passenger");
		Assert.Equal("1x", Get<Text>("Passengers").text);
		Assert.Equal(1, PlayerPrefs.GetInt(Game.PREFS_TOTAL_PASSENGERS));
		Assert.Equal("Pickup", Train.audio.lastPlayed.name);
		Assert.Null(Find("Passenger"));
		Assert.False(arrow);
		// Restart zeroes the label but keeps the saved total.
		Do("click Pause", "click Restart", "frames 1");
		Assert.Equal("0x", Get<Text>("Passengers").text);
		Assert.Equal(1, PlayerPrefs.GetInt(Game.PREFS_TOTAL_PASSENGERS));
	}

	[Fact]
	public void WhistleScaresTheAnimalOffTheLine() {
		Play(0, 0);
		TrainControls controls = Train.GetComponent<TrainControls>();
		// Whistling before the animal is reached leaves it in place.
		Do("click Whistle");
		Assert.NotNull(Find("Reindeer"));
		MoveTrain(760f);
		Assert.True(Get<Animal>("Reindeer").wasSpotted);
		// Running into the animal blocks the throttle until the whistle scares it off.
		Do("click OK", "click Throttle", "contact Reindeer Train");
		Assert.True(controls.blockThrottle);
		float x = Train.transform.position.x;
		Do("click Throttle", "frames 20");
		Assert.Equal(x, Train.transform.position.x);
		Do("click Whistle");
		Assert.Null(Find("Reindeer"));
		Assert.Equal("Scare", Train.audio.lastPlayed.name);
		Assert.False(controls.blockThrottle);
		Do("click Throttle", "frames 20");
		Assert.True(Train.transform.position.x > x);
	}

	[Theory]
	[InlineData(RuntimePlatform.Android)]
	[InlineData(RuntimePlatform.OSXPlayer)]
	public void StopSignHoldsTheTrainUntilTheCrankLowersTheBridge(RuntimePlatform platform) {
		Application.platform = platform;
		Play(0, 0);
		TrainControls controls = Train.GetComponent<TrainControls>();
		Camera camera = Get<Camera>("Camera");
		// The stop sign blocks the throttle, the whistle does not clear it, and the camera zooms
		// out to size 20 centred at x 1080.
		MoveTrain(1060f);
		Do("click OK", "contact StopSign Train");
		Assert.True(controls.blockThrottle);
		Do("click Whistle");
		Assert.True(controls.blockThrottle);
		Assert.Equal(20f, camera.orthographicSize);
		Assert.Equal(1080f, camera.transform.position.x);

		Image crank = Get<Image>("Crank");
		Do("visible Bridge");
		Assert.True(crank.enabled);
		// The press at (1100, 50) lies on the circle of radius 100 about (1100, 150).
		Do("press 1100 50");
		// Each step moves the pointer 30 degrees further round that circle: a = -30 gives x = 1100
		// + 50 = 1150 and y = 150 - 86.6 = 63.4. The loop stops after a full turn or once the
		// crank switches off, and while the crank is on, the bridge must be playing Crank.
		for(int a = -30; a >= -360 && crank.enabled; a -= 30) {
			Do(string.Format("move {0} {1}", 1100 - 100 * Mathf.Sin(a / Mathf.Rad2Deg), 150 - 100 * Mathf.Cos(a / Mathf.Rad2Deg)));
			if(crank.enabled) {
				Assert.True(Get<AudioSource>("Bridge").isPlaying);
				Assert.Equal("Crank", Get<AudioSource>("Bridge").clip.name);
			}
		}
		Assert.False(crank.enabled);
		Assert.False(controls.blockThrottle);
		Assert.False(Get<GameEntity>("Bridge").showWarning);
		// Releasing and hiding the bridge restores camera size 10 at x 1070.
		Do("release", "hidden Bridge");
		Assert.Equal(10f, camera.orthographicSize);
		Assert.Equal(1070f, camera.transform.position.x);
	}

	[Fact]
	public void TumbleShowsTheCrashTutorial() {
		Play(0, 0);
		Do("contact TumbleSensor Ground");
		Assert.Equal("The train has tumbled! Restart from the pause menu.", Shown());
	}

	[Fact]
	public void PauseMenuResumesRestartsAndLeaves() {
		Play(0, 0);
		// Pause stops time and audio and opens the menu; Resume undoes all three.
		Do("click Pause");
		Assert.Equal(0f, Time.timeScale);
		Assert.True(AudioListener.pause);
		Assert.NotNull(Find("PauseMenu"));
		Do("click Resume");
		Assert.Equal(1f, Time.timeScale);
		Assert.False(AudioListener.pause);
		Assert.Null(Find("PauseMenu"));
		Level first = Get<Level>("Level");
		// Restart destroys the old Level, builds a new one and shows its intro again; Leave
		// removes the level and returns to the title screen.
		Do("click Pause", "click Restart", "frames 1");
		Assert.False(first);
		Assert.NotNull(Find("Level"));
		Assert.NotNull(Shown());
		Do("click OK", "click Pause", "click Leave", "frames 1");
		Assert.Null(Find("Level"));
		Assert.Equal(0, ActiveScreen());
	}
}
