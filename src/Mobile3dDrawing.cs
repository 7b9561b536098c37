using System;
using UnityEngine;
using Random=UnityEngine.Random;

/// <summary>
/// Spawns a networked marker where a second finger touches the scene, at the first raycast hit.
/// </summary>
public class Mobile3dDrawing : MonoBehaviour {
    public Camera _cam;
    void Update() {
        if(Input.touchCount > 1) {
            Touch touch = Input.touches[1];
            // Fires every frame the second touch moves or is held, so one drag places many
            // markers.
            if(touch.phase != TouchPhase.Began) {
                RaycastHit[] hits;
                Ray ray = _cam.ScreenPointToRay(new Vector3(touch.position.x, touch.position.y, 0));
                //	Do simple unselected raycast to see if we hit anything else before this.
                hits = Physics.RaycastAll(ray);
                // RaycastAll returns its hits in no set order: the nearest goes first.
                Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
                if(hits.Length > 0) {
                    Network.Instantiate(Resources.Load("Marker"), hits[0].point, Quaternion.identity, 0);
                }
            }
        }
    }
}
