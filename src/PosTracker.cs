using UnityEngine;

public class PosTracker : MonoBehaviour {

    // Use this for initialization
    void Start () {
	
	}

    // Update is called once per frame
    void Update()
    {
        // Logs every frame while enabled.
        Debug.Log("TRACKER " + transform.position + " - LOCAL " + transform.localPosition);
    }
}
