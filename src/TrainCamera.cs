using UnityEngine;

public class TrainCamera : MonoBehaviour {

	public GameObject target;

	private float _defaultZoom;
	private Vector3 _defaultOffset;
	private Vector3 _offset;

	// Follows the train, looking at it from the offset.
	void Update () {
		transform.position = target.transform.position + _offset + new Vector3(0f, 0f, -10f);
	}

	public void setCameraDefaultView(float zoom, Vector3 offset) {
		_defaultZoom = zoom;
		_defaultOffset = offset;
		resetDefaults();
	}

	public void setCameraZoom(float zoom) {
		GetComponent<Camera>().orthographicSize = zoom;
	}

	public void setCameraOffset(Vector3 offset) {
		_offset = offset;
	}

	public void resetDefaults() {
		setCameraZoom(_defaultZoom);
		setCameraOffset(_defaultOffset);
	}
}
