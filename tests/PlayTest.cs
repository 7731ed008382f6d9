using System.Globalization;
using OnePF;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game as examples/Play does, on the title screen, with the store answering unpaid.
public abstract class PlayTest {
	protected PlayTest() {
		CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
		Engine.Reset();
		OpenIAB.testClearOwned();
		Host.Start();
	}

	protected static void Do(params string[] lines) {
		foreach(string line in lines) {
			Host.Do(line);
		}
	}

	protected static GameObject Find(string name) { return Engine.Find(name); }
	protected static T Get<T>(string name) { return Engine.Find(name).GetComponent<T>(); }
	protected static MainMenu Menu { get { return Get<MainMenu>("MainMenu"); } }
	protected static GameObject Train { get { return Find("Train"); } }
	protected static bool Logged(string line) { return Engine.log.Contains(line); }

	// The store answers paid from here on, as a bought full version would.
	protected static void Pay() { OpenIAB.testMarkOwned(AppStore.SKU_GAME_FULLVERSION); }

	protected static void RelaunchPaid() {
		Engine.Reset();
		Pay();
		Host.Start();
	}

	protected static int ActiveScreen() {
		return Array.FindIndex(Menu.screens, s => s.gameObject.activeSelf);
	}

	// Level select, train select, and the intro tutorial dismissed.
	protected static void Play(int level, int train) {
		Do("click Start", "click Level" + level, "click Train" + train, "frames 1", "click OK");
	}

	// Level reads the distance that Player worked out in the frame before.
	protected static void MoveTrain(float x) {
		Train.transform.position = new Vector3(x, 0f, 0f);
		Do("frames 2");
	}
}
