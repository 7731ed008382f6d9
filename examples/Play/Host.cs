// The engine's part: loads "Menu", then turns each line on standard input into one host event.
// See README.md for the lines.
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Host {

	public static void Main() {
		Start();
		string line;
		while((line = Console.ReadLine()) != null) {
			Console.WriteLine("> " + line);
			try {
				Do(line);
			} catch(Exception e) {
				Console.WriteLine("error: " + e.Message);
			}
		}
	}

	public static void Start() {
		Scenes.Register();
		Application.LoadLevel("Menu");
		Engine.Frame();
		Engine.Frame();
	}

	// Each line is one host event, delivered in a frame of its own; "frames" and "show" are not.
	public static void Do(string line) {
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if(words.Length == 0 || words[0].StartsWith("#")) {
			return;
		}
		if(words[0] == "frames") {
			for(int i = 0; i < int.Parse(words[1]); i++) {
				Engine.Frame();
			}
		} else if(words[0] == "show") {
			Console.Write(Show());
		} else {
			Engine.Frame(() => Deliver(words));
		}
	}

	static void Deliver(string[] words) {
		switch(words[0]) {
		case "click":
			Need(words[1]).GetComponent<Button>().onClick.Invoke();
			break;
		case "tap":
			Need(words[1]).SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
			break;
		case "press":
		case "move":
			Engine.Pointer(words[0] == "press" ? TouchPhase.Began : TouchPhase.Moved, new Vector2(float.Parse(words[1]), float.Parse(words[2])));
			break;
		case "release":
			Engine.Pointer(TouchPhase.Ended, Input.mousePosition);
			break;
		case "contact":
			GameObject a = Need(words[1]), b = Need(words[2]);
			a.SendMessage("OnTriggerEnter2D", b.GetComponent<Collider2D>(), SendMessageOptions.DontRequireReceiver);
			b.SendMessage("OnTriggerEnter2D", a.GetComponent<Collider2D>(), SendMessageOptions.DontRequireReceiver);
			break;
		case "visible":
		case "hidden":
			Need(words[1]).SendMessage(words[0] == "visible" ? "OnBecameVisible" : "OnBecameInvisible", null, SendMessageOptions.DontRequireReceiver);
			break;
		default:
			throw new ArgumentException("unknown line: " + string.Join(" ", words));
		}
	}

	static GameObject Need(string name) {
		GameObject go = Engine.Find(name);
		if(!go) {
			throw new ArgumentException("no active object named " + name);
		}
		return go;
	}

	// What a player would see: the active canvases with their texts, then the game's state.
	public static string Show() {
		StringBuilder s = new StringBuilder();
		foreach(GameObject o in Engine.Live().Where(o => o.transform.parent == null && o.GetComponent<Canvas>())) {
			Describe(o.transform, "", s);
		}
		s.AppendLine("paused: " + (Time.timeScale == 0f ? "yes" : "no") + (AudioListener.pause ? ", audio paused" : ""));
		GameObject train = Engine.Find("Train");
		if(train) {
			s.AppendLine("train at " + train.transform.position.x.ToString("F1") + ", warning signs drawn: " + Engine.drawn.Count);
		}
		s.AppendLine("prefs: " + string.Join(", ", Engine.prefs.Select(p => p.Key + "=" + p.Value)));
		return s.ToString();
	}

	static void Describe(Transform t, string indent, StringBuilder s) {
		if(!t.gameObject.activeSelf) {
			return;
		}
		Text text = t.GetComponent<Text>();
		Image image = t.GetComponent<Image>();
		s.AppendLine(indent + t.gameObject.name + (text ? ": " + text.text : "")
			+ (image && image.color != Color.white ? " (tinted)" : "") + (image && !image.enabled ? " (hidden)" : ""));
		for(int i = 0; i < t.childCount; i++) {
			Describe(t.GetChild(i), indent + "  ", s);
		}
	}
}
