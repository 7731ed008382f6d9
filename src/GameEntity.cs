/*
 * Drives a scene object that the owner object can approach and tap. Each frame it measures the
 * distance to the owner, and OnGUI uses the resulting flags to show a tutorial screen first and a
 * warning sign after that. Tapping a pickable entity tells the owner through onPickedUp and
 * destroys the entity. Leaving the view destroys it unless isPrefab is set. The tutorial counts as
 * done when Level returns true for its id or when OnTutorialDismissed arrives, and only then can
 * the warning appear.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class GameEntity : MonoBehaviour {
	public bool isPickable = false;
	public bool hasIndicator = false;
	private GameObject indicatorObject;
	public Dictionary<string, UnityEngine.Object> description;
	public GameObject owner;
	public bool isPrefab = false;

	// Use this for initialization
	void Start ()
	{
		description = new Dictionary<string, UnityEngine.Object>();
		// Squared so checkProximity can compare it with sqrMagnitude: a warningDistance of 50
		// gives 2500.
		_sqrWarningDistance = warningDistance * warningDistance;

		if(hasIndicator)
		{
			addIndicator();	
		}
	}

	void addIndicator()
	{
		// The arrow sits above the entity's pivot by the full renderer height plus
		// indicatorOffsetY. It is parented so it follows the entity, and drawn one sorting step in
		// front of it.
		Vector3 indicatorPos = transform.position + new Vector3(0, renderer.bounds.size.y + indicatorOffsetY, 0);
		GameObject indicator = Instantiate(Resources.Load("Arrow"), indicatorPos, Quaternion.identity) as GameObject;
		indicator.transform.SetParent(transform);	
		indicator.renderer.sortingOrder = gameObject.renderer.sortingOrder + 1;
		indicatorObject = indicator;
	}
	
	// Update is called once per frame
	void Update () {
		checkProximity();
	}

	public float indicatorOffsetY = 1.0f;
	public float warningDistance = 50f;
	public Texture warningSignImage;
	public bool showWarning = true;
	public string tutorialId;
	private float _showTutorialBeforeWarning = 150.0f;
	
	private float _sqrWarningDistance;
	
	protected bool _showWarning = false;
	protected bool _showTutorial = false;
	private bool _didShowTutorial = false;
	
	protected void checkProximity() {
		if(owner)
		{
			_showWarning = false;
			float sqrDist = (transform.position - owner.transform.position).sqrMagnitude;
			sqrDist = Mathf.Abs(sqrDist);
			// An owner 40 units away gives 1600 < 2500, so the warning flag is set. The flag
			// starts from false on every frame, so it clears again once the owner moves away.
			if(sqrDist < _sqrWarningDistance)
			{
				_showWarning = true;
			}
			// The tutorial zone reaches _showTutorialBeforeWarning beyond the warning distance: 200
			// units with a warning distance of 50.
			if(Mathf.Sqrt(sqrDist) < (warningDistance + _showTutorialBeforeWarning))
			{
				_showTutorial = true;
			}
		}
	}
	
	void OnGUI()
	{
		// The warning sign needs the tutorial to be done first. Until then, being inside the
		// tutorial zone keeps calling showTutorial on every GUI pass.
		if(_didShowTutorial && showWarning && _showWarning && warningSignImage)
		{
			// The sign is a square 20% of the screen height, centred horizontally and centred on a
			// quarter of the height. At 1080 pixels it is 216 wide with its top at 162.
			float normalSpriteSize = 0.2f * Screen.height;
			
			float posX = (Screen.width / 2) - (normalSpriteSize / 2);
			float posY = (Screen.height / 4) - (normalSpriteSize / 2);
			
			GUI.DrawTexture(new Rect(posX, posY, normalSpriteSize, normalSpriteSize), warningSignImage, ScaleMode.ScaleToFit);
		} else if(_showTutorial && !_didShowTutorial) {
			showTutorial();
		}
	}
	
	public AudioClip soundAppearance;
	public AudioClip soundPickup;
	public AudioClip soundMissed;
	
	void showTutorial()
	{
		if(!Game.getInstance().tutorialMode) {
			return;
		}
		if(!_didShowTutorial && tutorialId != string.Empty)
		{
			_didShowTutorial = Level.current().showTutorialScreen(tutorialId, gameObject, "TutorialScreen", true);
		}
	}
	
	public Dictionary<string, UnityEngine.Object> getDescription() {
		return description;
	}
	
	public void OnMouseDown() {
		if(isPickable) {
			if(owner) {
				owner.SendMessage("onPickedUp", gameObject);
				if(soundPickup) {
					// Played on the owner's AudioSource because this entity is destroyed just
					// below.
					owner.audio.PlayOneShot(soundPickup);
				}
			}
			Destroy(gameObject);
		}
	}
	
	void OnBecameVisible() {
		if(soundAppearance) {
			audio.PlayOneShot(soundAppearance);
		}
	}
	
	void OnBecameInvisible() {
		if(soundMissed) {
			audio.PlayOneShot(soundMissed);
		}
		if(!isPrefab)
		{
			Destroy(gameObject);
		}
	}
	
	void OnDestroy()
	{
		Destroy(indicatorObject);
	}
	
	public void OnTutorialDismissed(Behaviour b)
	{
		_didShowTutorial = true;
	}
}
