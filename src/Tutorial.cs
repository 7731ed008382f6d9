using UnityEngine;
using UnityEngine.UI;

public class Tutorial : MonoBehaviour {

	public string tutorialId;
	public GameObject listener;

	public Text tutorialText;
	public Button dismissButton;
	// The level-end screen's choices: 0 continues, 1 loads the next level.
	public Button[] optionButtons;

	void Start () {
		if(dismissButton) {
			dismissButton.onClick.AddListener(() => {onDismiss(); });
		}
		for(int i = 0; i < optionButtons.Length; i++) {
			int option = i;
			optionButtons[i].onClick.AddListener(() => {onOption(option); });
		}
	}

	public void setTutorialText(string text) {
		tutorialText.text = text;
	}

	public void onDismiss() {
		close("OnTutorialDismissed", this);
	}

	public void onOption(int option) {
		close("OnTutorialOpionSelected", option);
	}

	// The level paused when this screen opened; closing it resumes the level and marks the id done.
	private void close(string message, object value) {
		Level.current().resume();
		Level.current().tutorialsChecklist[tutorialId] = true;
		if(listener) {
			listener.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
		}
		Destroy(gameObject);
	}
}
