/*
 * Checks the main menu through the host: screen switching, which level and train previews are
 * locked, the promo and purchase flow, level loading and the language of texts picked at launch.
 * Menu.screens holds the screens in order: title 0, level select 1 and train select 2, with 3
 * reached once a train is picked. ActiveScreen gives the index of the screen showing. Purchases
 * pass only after Pay or RelaunchPaid make the store answer paid.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : PlayTest {
	/// <summary>
	/// Colour of a locked preview; open ones are white.
	/// </summary>
	static readonly Color Tinted = new Color(1f, 0.85f, 0.85f);

	/// <summary>
	/// Colour of the idx-th child image of a screen, which gives the level previews on screen 1 and
	/// the train previews on screen 2.
	/// </summary>
	Color Preview(int screen, int idx) { return Menu.screens[screen].transform.GetChild(idx).GetComponent<Image>().color; }

	[Fact]
	public void StartShowsTheTitleFreeAndAsksTheStore() {
		Assert.Equal(0, ActiveScreen());
		Assert.Equal(1, Menu.screens.Count(s => s.gameObject.activeSelf));
		Assert.False(Menu.versionIndicator.gameObject.activeSelf);
		Assert.Equal(Color.white, Preview(1, 0));
		Assert.Equal(Color.white, Preview(2, 0));
		// Unpaid, only the first level and the first train are open.
		for(int i = 1; i < 4; i++) {
			Assert.Equal(Tinted, Preview(1, i));
			Assert.Equal(Tinted, Preview(2, i));
		}
		Assert.True(Logged("Billing is supported"));
		Assert.True(Logged("User DOES NOT HAVE full version"));
	}

	[Fact]
	public void ButtonsSwitchScreensAndClick() {
		Do("click Start");
		Assert.Equal(1, ActiveScreen());
		Assert.Equal("Click", Get<AudioSource>("MainMenu").lastPlayed.name);
		Do("click LevelsBack");
		Assert.Equal(0, ActiveScreen());
		// Indices outside the screen list leave the title screen as the only one active.
		Menu.onMenuBack(7);
		Menu.onMenuBack(-1);
		Assert.Equal(0, ActiveScreen());
		Assert.Equal(1, Menu.screens.Count(s => s.gameObject.activeSelf));
	}

	[Fact]
	public void FreeLevelOpensTrainsAndLockedLevelsThePromo() {
		Do("click Start", "click Level0");
		Assert.Equal(2, ActiveScreen());
		// A locked level opens the promo over level select and leaves the chosen level at 0.
		Do("click TrainsBack", "click Level2");
		Assert.Equal(1, ActiveScreen());
		Assert.Equal(Menu.screens[1].transform, Find("PromoScreen(Clone)").transform.parent);
		Assert.Equal(0, Game.getInstance().levelIndex);
	}

	[Fact]
	public void TrainSelectLoadsTheLevelOnce() {
		Do("click Start", "click Level0", "click Train3");
		Assert.NotNull(Find("PromoScreen(Clone)"));
		Assert.Null(Find("Level"));
		// Picking train 0 twice loads the level once, as the single LEVEL LOADED line shows, and
		// removes the title screen.
		Menu.onPlayerSelect(0);
		Assert.Equal(3, ActiveScreen());
		Menu.onPlayerSelect(0);
		Engine.Frame();
		Assert.Single(Engine.log, "LEVEL LOADED");
		Assert.NotNull(Find("Level"));
		Assert.Null(Find("TitleScreen"));
		Assert.Equal(0, Game.getInstance().playerType);
	}

	[Fact]
	public void UnpaidPurchaseFailsAndDismissCloses() {
		Do("click Start", "click Level1", "click Buy");
		Assert.True(Logged("Purchase failed: the store stand-in sells nothing"));
		Assert.NotNull(Find("PromoScreen(Clone)"));
		Assert.False(Game.getInstance().isFullVersion());
		Do("click NotNow");
		Assert.Null(Find("PromoScreen(Clone)"));
	}

	[Fact]
	public void PaidPurchaseUnlocksTheFullVersion() {
		Do("click Start", "click Level1");
		Pay();
		Do("click Buy");
		Assert.Equal(1, PlayerPrefs.GetInt(Game.PREFS_FULL_VERSION));
		Assert.Null(Find("PromoScreen(Clone)"));
		// Buying turns the locked previews white and shows the version indicator.
		Assert.Equal(Color.white, Preview(1, 1));
		Assert.True(Menu.versionIndicator.gameObject.activeSelf);
		Do("click Level3", "click Train2");
		Assert.Equal(3, Game.getInstance().levelIndex);
		Assert.Equal(2, Game.getInstance().playerType);
		Assert.NotNull(Find("Level"));
	}

	[Fact]
	public void OwnedFullVersionUnlocksAtLaunch() {
		RelaunchPaid();
		Assert.True(Game.getInstance().isFullVersion());
		Assert.True(Menu.versionIndicator.gameObject.activeSelf);
		Assert.Equal(Color.white, Preview(2, 3));
	}

	[Fact]
	public void HomepageOpensItsAddress() {
		Do("click Homepage");
		Assert.True(Logged("OpenURL https://www.facebook.com/examplegamepage"));
	}

	[Fact]
	public void SystemLanguagePicksTheTexts() {
		// German and Russian get their own title, Belarusian gets the Russian one, and French
		// falls back to English.
		string[,] cases = { { "en-GB", "Snow Train" }, { "de-AT", "Schneezug" }, { "ru-RU", "Снежный поезд" }, { "be-BY", "Снежный поезд" }, { "fr-FR", "Snow Train" } };
		for(int i = 0; i < cases.GetLength(0); i++) {
			CultureInfo.CurrentUICulture = new CultureInfo(cases[i, 0]);
			// Texts are picked at launch, so each culture needs a fresh start.
			Engine.Reset();
			Host.Start();
			Assert.Equal(cases[i, 1], Get<Text>("Title").text);
		}
	}

	[Fact]
	public void LocalizedTextWithoutIdKeepsItsText() {
		GameObject label = new GameObject("Label");
		label.AddComponent<Text>().text = "own";
		label.AddComponent<LocalizedText>();
		Engine.Frame();
		// With no id set, LocalizedText keeps the text it was given.
		Assert.Equal("own", label.GetComponent<Text>().text);
	}
}
