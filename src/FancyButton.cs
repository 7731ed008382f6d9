/*
 * Plays soundClick through the first AudioSource found in the scene whenever the Button on this
 * object is clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class FancyButton : MonoBehaviour {

	public AudioClip soundClick;

	void Start () {
		Button btn = GetComponent<Button>();
		btn.onClick.AddListener(() => { OnButtonClick();} );

	}

	void Update () {

	}

	public void OnButtonClick() {
		if (soundClick) {
			AudioSource sound = (AudioSource)FindObjectOfType(typeof(AudioSource));
			sound.PlayOneShot(soundClick);
		}
	}
}
