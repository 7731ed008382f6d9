using UnityEngine;

public class Arrow : MonoBehaviour {

	public float bounceTime = 0.5f, bounceDistance = 1f;
	private Vector3 startPos, endPos;
	private float startTime;

	// Use this for initialization
	void Start () {
		startTime = Time.time;
		startPos = transform.localPosition;
		endPos   = transform.localPosition + new Vector3(0, bounceDistance, 0);
	}
	
	// Update is called once per frame
	void Update () {
		// Lerp clamps t to 0..1, so the arrow rests at startPos for half of each 2π·bounceTime
		// cycle.
		float t = Mathf.Cos((Time.time - startTime) / bounceTime);
		transform.localPosition = Vector3.Lerp(startPos, endPos, t);	
	}
}
