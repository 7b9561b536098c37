/*
 * Lets a touch drag a networked placeholder ball over whatever the camera ray hits, then throws a
 * real ball on release. Each frame of the drag moves the placeholder to the new hit point and
 * pushes that frame's displacement into a circular buffer. On release, the largest buffered
 * displacement times _power goes to every peer through the launcher's LaunchBall RPC. The
 * placeholder is then destroyed and the buffer cleared, which also happens if the ray misses
 * during the drag.
 */
using UnityEngine;

public class Aim : MonoBehaviour {

	public Camera _cam;
	public float _power;
	private GameObject _launcher;
	private GameObject _currentBall;

	/// <summary>
	/// Must be above zero, because BufferPush wraps the write index with a modulo by this size.
	/// </summary>
	public int _bufferMaxSize;
	private int _bufferCurrentSize;
	private int _bufferIndex;
	private Vector3[] _posBuffer;

	private Vector3 _lastPosition = Vector3.zero;
	// Use this for initialization
	void Start () {
		CreateBuffer ();
		GetLauncher ();
	}
	
	// Update is called once per frame
	void Update () {
		// The launcher is looked up by tag every frame until one exists, so touch input is ignored
		// until then.
		if (!_launcher)
			GetLauncher ();
		else
			HandleTouchInput ();
	}

	void HandleTouchInput ()
	{
		if (Input.touchCount > 0) {
			Touch t = Input.touches [0];
			if (_currentBall != null) {
				RaycastHit hit;
				Ray ray = _cam.ScreenPointToRay (new Vector3 (t.position.x, t.position.y, 0));
				if (Physics.Raycast (ray, out hit)) {
					Vector3 dir = hit.point - _lastPosition;
					BufferPush (dir);
					_lastPosition = hit.point;
					_currentBall.transform.position = hit.point;
				} else
					DestroyFakeBall ();
			} 
			if (t.phase == TouchPhase.Ended && _currentBall != null) {
				if (_lastPosition != Vector3.zero)
					Launch (GetBufferResultForce ());
				DestroyFakeBall ();
			} else if (t.phase == TouchPhase.Began && _currentBall == null) {
				RaycastHit hit;
				Ray ray = _cam.ScreenPointToRay (new Vector3 (t.position.x, t.position.y, 0));
				if (Physics.Raycast (ray, out hit)) {
					_currentBall = Network.Instantiate (Resources.Load ("BallLaunching"), hit.point, Quaternion.identity, 0) as GameObject;
					_lastPosition = hit.point;
				}
			}
		}
	}

	void Launch (Vector3 direction) {
		_launcher.GetComponent<NetworkView> ().RPC ("LaunchBall", RPCMode.All, _currentBall.transform.position, direction * _power);
	}

	void GetLauncher() {
		_launcher = GameObject.FindGameObjectWithTag ("Launcher");
	}

	void DestroyFakeBall() {
		Network.Destroy (_currentBall.gameObject);
		_currentBall = null;
		_lastPosition = Vector3.zero;
		ClearBuffer ();
	}

	void CreateBuffer() {
		_posBuffer = new Vector3[_bufferMaxSize];
		ClearBuffer ();
	}

	void ClearBuffer() {
		for (int i = 0; i < _bufferMaxSize; i++)
			_posBuffer [i] = Vector3.zero;
		_bufferIndex = 0;
		_bufferCurrentSize = 0;
	}

	void BufferPush(Vector3 value) {
		_posBuffer [_bufferIndex] = value;
		_bufferIndex = (_bufferIndex + 1) % _bufferMaxSize;
		_bufferCurrentSize = Mathf.Min (_bufferCurrentSize + 1, _bufferMaxSize);
	}

	/// <summary>
	/// Picks the single biggest per-frame step rather than a sum: steps (0.1,0,0) and (0,0.5,0)
	/// give (0,0.5,0).
	/// </summary>
	Vector3 GetBufferResultForce() {
		float maxMagnitude = 0;
		Vector3 bestValue = Vector3.zero;
		for (int i = 0; i < _bufferCurrentSize; i++) {
			if (_posBuffer [i].magnitude > maxMagnitude) {
				maxMagnitude = _posBuffer [i].magnitude;
				bestValue = _posBuffer [i];
			}
		}
		return bestValue;
	}
}
