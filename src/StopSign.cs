using UnityEngine;

public class StopSign : GameEntity {

	void OnTriggerEnter2D(Collider2D coll) {
		if (owner && coll.gameObject.Equals(owner)) {
			owner.SendMessage("OnStopSignCollision", this.gameObject);
		}
	}
}
