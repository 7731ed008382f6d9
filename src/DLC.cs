/*
 * Tints its Image light red while the game lacks the full version and white once it is unlocked,
 * rechecking on Start and every time the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class DLC : MonoBehaviour {
	private UnityAction clickAction;
	private Image _preview;
	private bool _isUnlocked = false;
	// Use this for initialization
	void Start () {
		_preview = GetComponent<Image>();
		refresh();
	}

	public void OnEnable() {
		refresh();
	}

	public void refresh() {
		_isUnlocked = Game.getInstance().isFullVersion();
		if (_preview) {
			if (!_isUnlocked) {
				_preview.color = new Color(1f, 0.85f, 0.85f);
			}
			else {
				_preview.color = new Color(1f,1f,1f);
			}
		}
	}

	// Update is called once per frame
	void Update () {

	}
}
