using UnityEngine;

public class PlaneTest : MonoBehaviour {

    //! Horizontal ( = 0,1,0) plane through the camera.
    Plane mHorizontalPlane;
    Transform mCam;

	// Use this for initialization
	void Start () {
        mCam = transform.parent;
        // Built once at Start from the camera's position then. It does not follow later movement.
        mHorizontalPlane = new Plane( Vector3.up , mCam.position);
    }

    // Update is called once per frame
    void Update()
    {
        // Tilts forward halfway toward up. A level parent gives 45° upward. A parent facing
        // straight down sums to zero, and Normalize returns zero.
        transform.forward = Vector3.Normalize(transform.parent.forward + Vector3.up );

    }
}
