/*
 * Marks a level end zone. It sends OnLevelEndReached to its owner on the first trigger entry, or
 * when tapped while no menu is open. It forwards the chosen option as OnResumeLevel (0) or
 * OnNextLevel (1).
 */
using UnityEngine;

public class LevelEnd : MonoBehaviour {
	
	public GameObject owner;
	
	private bool _triggered = false;
	private bool _menuShown = false;

	void Start () {
	}
	
	void Update () {
	}
	
	void OnTriggerEnter2D(Collider2D coll) {
		if(owner) {
			if(!_triggered) {
				_menuShown = true;
				owner.SendMessage("OnLevelEndReached", gameObject);
			}
			_triggered = true;
		}
	}
	
	public void OnTutorialOpionSelected(int option)
	{
		_menuShown = false;
		
		switch(option) {
		case 0:
			owner.SendMessage("OnResumeLevel");
			break;
		case 1:
			owner.SendMessage("OnNextLevel");
			break;
		}
	}
	
	void OnBecameInvisible() {
		Destroy(gameObject);
	}
	
	public void OnMouseDown() {
		if(owner && !_menuShown) {
			_menuShown = true;
			owner.SendMessage("OnLevelEndReached", gameObject);
		}
	}
}
