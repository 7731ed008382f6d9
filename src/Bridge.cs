/*
 * Drives a crank-operated bridge. Dragging around the control image turns that wheel, and each
 * turn divided by gearRatio rotates the bridge until its z angle reaches maxAngle and it closes.
 * Input comes from the mouse on the macOS player and editor, and from the first touch elsewhere.
 * OnBecameVisible unlocks cranking, and OnBecameInvisible locks it and sends OnBridgePassed to
 * owner. Frames that get past the input handling send OnBridgeAppeared while the bridge is
 * unclosed and within minWarnDistance of owner.
 */
using UnityEngine;
using UnityEngine.UI;

public class Bridge : MonoBehaviour
{
	public GameObject owner;
	public Image control;
	public AudioClip soundCrank;
	/// <summary>
	/// On the first frame of a press, the angle change only turns the wheel, so the jump to the
	/// finger's starting angle never moves the bridge.
	/// </summary>
	private bool isTouchStart = true;
    	private bool isTouchDown;
    	private bool lockBridge = true;
    	private Vector2 lastTouchPos = Vector2.zero;
    	private bool _playWheelAudio = false;
    	/// <summary>
    	/// Both limits are squared in Start to compare with sqrMagnitude, so Start must run before
    	/// Update.
    	/// </summary>
    	private float _minTouchCenterDist = 20;
    	private float _maxTouchCenterDist = 160;

    	/// <summary>
    	/// Sets the initial bridge rotation, then holds the last finger angle around the control.
    	/// </summary>
    	public float openAngle = 310;
    	public float gearRatio = 6;
    	public float minAngle = 300;
    	public float maxAngle = 360;

	private bool _done = false;

    	public float minWarnDistance = 100;

	// Use this for initialization
	void Start (){
		transform.rotation = Quaternion.Euler(new Vector3(0, 0, openAngle));
		GetComponent<GameEntity>().owner = owner;

		_minTouchCenterDist *= _minTouchCenterDist;
		_maxTouchCenterDist *= _maxTouchCenterDist;
	}

	public void setControl(Image ctrl) {
		control = ctrl;
	}

   	public void OnMouseDown()
	{
		isTouchStart = true;
		isTouchDown = true;
	}

	public void OnMouseUp()
	{
		isTouchDown = false;
	}

	public void OnMouseMove()
	{
        	if (isTouchDown)
			isTouchStart = false;
	}

	void Update () {

        	if (Input.GetMouseButtonDown(0))
		{
			OnMouseDown();
		}

		if (Input.GetMouseButtonUp(0) && isTouchDown)
		{
			OnMouseUp();
		}


		Vector2 pos = new Vector2();

		bool hasTouch = false;

		//Mouse input on Mac editor and player
		if(Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor) {
			hasTouch = Input.GetMouseButton(0);
			if(hasTouch) {
				pos = Input.mousePosition;

				// The first sample only seeds lastTouchPos; any later change of position counts as
				// a move and clears isTouchStart.
				if(lastTouchPos != Vector2.zero) {
					if(Mathf.Abs((pos - lastTouchPos).magnitude) > 0)
						OnMouseMove();
				}
				lastTouchPos = pos;
			}

		} else {
			if(Input.touchCount > 0) {
				Touch touch = Input.GetTouch(0);
				pos = touch.position;
				hasTouch = true;
				// On touch devices only the Began frame is excluded from turning the bridge.
				isTouchStart = (touch.phase == TouchPhase.Began);
			}
		}

       		float angleDelta = 0;
        	if (hasTouch && control && !lockBridge)
		{
			Vector2 ctPos = new Vector2(control.transform.position.x, control.transform.position.y);

			// A touch 100 units from the centre gives 10000, inside 400..25600, and counts;
			// touches outside that ring end the frame early.
			float diffMag = Mathf.Abs((ctPos - pos).sqrMagnitude);
			if (diffMag < _minTouchCenterDist || diffMag > _maxTouchCenterDist)
				return;

			Vector2 diffNorm = (ctPos - pos).normalized;
        		// With x first, Atan2 measures the angle from the up axis toward +x, in degrees
        		// within -180..180.
        		float angle = Mathf.Atan2(diffNorm.x, diffNorm.y)*Mathf.Rad2Deg;
        		angleDelta = angle - openAngle;

			// Wraps the step across the ±180 seam, so going from 170 to -170 gives -340, which
			// becomes 20.
			if (angleDelta < -180)
				angleDelta += 360;
			else
				if (angleDelta > 180)
					angleDelta -= 360;

			// Negated so that Rotate about z turns the wheel the same way the finger moves.
			angleDelta *= -1;

			openAngle = angle;
			control.transform.Rotate (new Vector3(0, 0, angleDelta));

			//If user makes a turn larger than 45 degrees - touchstart does not count
			if (isTouchStart || Mathf.Abs(angleDelta) > 45)
			{
				// A step over 45 degrees, or the first frame, moves only the wheel and stops the
				// crank sound.
				audio.Stop();
				_playWheelAudio = false;
				return;
			}

			// With gearRatio 6, a 30-degree crank step moves the bridge 5 degrees.
			angleDelta /= gearRatio;

			Vector3 ls = this.transform.localEulerAngles;

			float newAngle = ls.z + angleDelta;
			// localEulerAngles reads z in 0..360. A forward step that wraps, such as 2+1=3, snaps
			// to maxAngle; a backward step to 298 clamps to minAngle 300.
			ls.z = (angleDelta > 0 && newAngle < minAngle) ? maxAngle : ((angleDelta < 0 && newAngle < minAngle) ? minAngle : newAngle);


			this.transform.localEulerAngles = ls;

			// From this point lockBridge blocks further cranking.
			if (ls.z >= maxAngle)
			{
				closeBridge();	
			}
			else
				if (!_playWheelAudio)
				{
					audio.loop = true;
					audio.clip = soundCrank;
					audio.Play();
					_playWheelAudio = true;
				}
	}
	else
		if (_playWheelAudio)
		{
			audio.Stop();
			_playWheelAudio = false;
		}
	
	if (owner != null && !_done)
	{
		float diffDist = (transform.position - owner.transform.position).sqrMagnitude;
		if (diffDist < minWarnDistance*minWarnDistance)
		{
			owner.SendMessage("OnBridgeAppeared");
		}
	}

	}

	/// <summary>
	/// _done keeps OnBecameVisible from unlocking it again, and owner receives OnBridgeClosed.
	/// </summary>
	private void closeBridge() 
	{
		_done = true;
		lockBridge = true;
		if (control)
		{
			control.enabled = false;
		}
		GetComponent<GameEntity>().showWarning = false;
		if (owner)
		{
			owner.SendMessage("OnBridgeClosed");
		}
	}

	void OnBecameVisible()
    	{
		if (_done)
			return;

		lockBridge = false;
		if (control)
		{
			control.enabled = true;
		}
    	}	
	/// <summary>
	/// Runs every time the bridge leaves view, whether closed or not.
	/// </summary>
	void OnBecameInvisible()
	{
		lockBridge = true;
		if (owner)
		{
			owner.SendMessage("OnBridgePassed");
		}
		if (control)
		{
			control.enabled = false;
		}
	}

	public bool isClosed() {
		return _done;
	}
}
