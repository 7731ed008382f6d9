using UnityEngine;

// Sits on the train; its trigger touching anything means the train has tumbled.
public class TumbleSensor : MonoBehaviour {

	public GameObject owner;

	void OnTriggerEnter2D(Collider2D coll) {
		if (owner) {
			owner.SendMessage("OnCustomTriggerEnter");
		}
	}
}
