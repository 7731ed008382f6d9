/*
 * Reports an animal to its owner by message, once when the inherited _showWarning flag is first
 * set and again on trigger contact with the owner; OnScare plays the pickup sound through the
 * owner and destroys the animal.
 */
using UnityEngine;

public class Animal : GameEntity {
  public bool wasSpotted = false;

  void Update () {
    checkProximity();
    if (_showWarning && !wasSpotted) {
      owner.SendMessage("OnAnimalSighting", this.gameObject);
      wasSpotted = true;
    }
  }

  void OnTriggerEnter2D(Collider2D coll) {
    // Any trigger contact marks the animal spotted, which stops Update from ever sending the
    // sighting message.
    wasSpotted = true;
    if (owner && coll.gameObject.Equals(owner)) {
      owner.SendMessage("OnAnimalCollision", this.gameObject);
    }
  }

  public void OnScare() {
    if (soundPickup) {
	owner.audio.PlayOneShot(soundPickup);
    }
    Destroy(this.gameObject);
  }

  public void OnMouseDown() {
    if (soundPickup) {
       audio.PlayOneShot(soundPickup);
    }
  }

}
