using System.Collections.Generic;
using UnityEngine;

public class TrainControls : MonoBehaviour {

	public AudioSource musicAudio;
	public GameObject chimneySmoke;

	public bool blockThrottle = false;
	public bool turbo = false;

	public float topSpeed = 20f;
	public float turboTopSpeed = 40f;
	public float acceleration = 20f;

	private bool _throttle = false;
	private float _speed = 0f;

	// The train moves along the line by Time.deltaTime, so it stands still while the level is paused.
	void Update () {
		float targetSpeed = (_throttle && !blockThrottle) ? (turbo ? turboTopSpeed : topSpeed) : 0f;
		_speed = Mathf.MoveTowards(_speed, targetSpeed, acceleration * Time.deltaTime);
		transform.position = transform.position + new Vector3(_speed * Time.deltaTime, 0f, 0f);
	}

	public void onThrottle(int on) {
		_throttle = (on == 1);
	}

	public void onEmergencyBreak(int on) {
		if(on == 1) {
			_throttle = false;
			_speed = 0f;
		}
	}

	public void initFromDescription(Dictionary<string, object> desc) {
		Sprite[] sprites = (Sprite[])desc["Sprites"];
		GetComponent<SpriteRenderer>().sprite = sprites[(int)desc["SpriteId"]];
		chimneySmoke.transform.localPosition = (Vector2)desc["ChimneyPos"];
	}
}
