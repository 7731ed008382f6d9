// Stand-in for Unity's UnityEngine.UI and UnityEngine.Events: the widgets keep their state and draw nothing.
namespace UnityEngine.Events {
	public delegate void UnityAction();

	public class UnityEvent {
		readonly List<UnityAction> _listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { _listeners.Add(call); }
		public void Invoke() {
			foreach (UnityAction call in _listeners.ToList()) {
				call();
			}
		}
	}
}

namespace UnityEngine.UI {
	public class Canvas : Behaviour {}
	public class Text : Behaviour { public string text = ""; }

	public class Image : Behaviour {
		public Color color = Color.white;
		public Sprite sprite;
	}

	public class Button : Behaviour {
		public class ButtonClickedEvent : Events.UnityEvent {}
		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		// Listeners added at run time stay with the original, as in the engine.
		internal override Component Clone() {
			Button b = (Button)base.Clone();
			b.onClick = new ButtonClickedEvent();
			return b;
		}
	}
}
