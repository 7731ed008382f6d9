/*
 * Tracks the train's run. Each frame it turns the straight-line distance from the start position
 * into kilometres for the HUD and for Level. It counts picked-up entities and reacts to messages
 * from track objects. Bridges widen and then reset the camera. Stop signs and animal collisions
 * brake and block the throttle, and a whistle scares a remembered animal and frees the throttle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Player : MonoBehaviour {
	
	public GameObject playerCamera;
	
	private List<Dictionary<string,UnityEngine.Object>> pickedUpObjects;
	
	public float cameraZoomWideAngle = 20f;
	public float cameraLookAheadOffsetX = 20f;
	public float cameraDefaultZoom = 10f;
	public Vector3 cameraDefaultOffset = new Vector3(10.0f, 3.0f, 0f);
	
	private Vector3 startLocation;
	/// <summary>
	/// 0.005 km per unit, so 200 units from the start read as 1.00 km.
	/// </summary>
	private float _kmConversionFactor = 0.005f;
	private float totalDistance = 0f;
	
	public Text pointsHUD;
	public Text kilometersHUD;

	void Start () {
		pickedUpObjects = new List<Dictionary<string, UnityEngine.Object>>();
		startLocation = transform.position;
		TrainCamera cam = playerCamera.GetComponent<TrainCamera>();
		cam.setCameraDefaultView(cameraDefaultZoom, cameraDefaultOffset);
		updatePassengerCount();
	}
	
	void Update () {
		kilometersHUD.text = "" + totalElapsedDistance().ToString("F2") + " km";
	}
	
	private float totalElapsedDistance()
	{
		// This is straight-line distance, not path length. It is refreshed only here, so
		// getTotalDistance returns the value from the last Update.
		totalDistance = (transform.position - startLocation).magnitude * _kmConversionFactor;
		Level.current().totalPlayerDistance = totalDistance;
		return totalDistance;
	}
	
	public float getTotalDistance()
	{
		return totalDistance;
	}
	
	public void onPickedUp(GameObject obj) {
		GameEntity entity = obj.GetComponent<GameEntity>();
		
		if(entity != null)
		{
			Debug.Log("Add entity");
			pickedUpObjects.Add(entity.getDescription());
		}
		
		// The lifetime passenger count in PlayerPrefs grows even when the object has no
		// GameEntity. The HUD counts only entities collected in this run.
		PlayerPrefs.SetInt(Game.PREFS_TOTAL_PASSENGERS, PlayerPrefs.GetInt(Game.PREFS_TOTAL_PASSENGERS, 0) + 1);
		updatePassengerCount();
	}
	
	private void updatePassengerCount()
	{
		if(pointsHUD) {
			pointsHUD.text = "" + pickedUpObjects.Count + "x";
		}
	}

	public void changeView(float zoom, float lookAhead = 0)
	{
		TrainCamera cam = playerCamera.GetComponent<TrainCamera>();
		cam.setCameraZoom(zoom);
		cam.setCameraOffset(new Vector3(lookAhead, 0f));
	}
	
	private Animal _animalInSight;
	
	public void OnBridgeAppeared()
	{
		changeView(cameraZoomWideAngle, cameraLookAheadOffsetX);
	}
	
	public void OnBridgePassed()
	{
		TrainCamera cam = playerCamera.GetComponent<TrainCamera>();
		cam.resetDefaults();
	}
	
	public void OnBridgeClosed()
	{
		TrainControls ctrls = GetComponent<TrainControls>();
		ctrls.blockThrottle = false;
	}
	
	public void OnStopSignCollision(GameObject other)
	{
		TrainControls ctrls = GetComponent<TrainControls>();		
		// The throttle stays blocked until OnBridgeClosed clears blockThrottle.
		ctrls.blockThrottle = true;
		ctrls.onEmergencyBreak(1);
	}
	
	public void OnAnimalCollision(GameObject other)
	{
		TrainControls ctrls = GetComponent<TrainControls>();
		ctrls.blockThrottle = true;
		ctrls.onEmergencyBreak(1);
		_animalInSight = other.GetComponent<Animal>();
	}
	
	public void OnAnimalSighting(GameObject other)
	{
		_animalInSight = other.GetComponent<Animal>();
	}
	
	public void OnWhistle()
	{
		// Only a remembered animal is scared. The reference is then cleared, so another whistle
		// does nothing until a new sighting or collision.
		if(_animalInSight)
		{
			_animalInSight.SendMessage("OnScare");
			_animalInSight = null;
			GetComponent<TrainControls>().blockThrottle = false;
		}
	}
	
	public void OnCustomTriggerEnter()
	{
		Debug.Log("Tumbled");
		Level.current().showTutorialScreen("TUTORIAL_CRASH");
	}
}
