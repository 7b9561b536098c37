/*
 * Spins the object about its local Y axis at 180 degrees per second, a full turn every two
 * seconds.
 */
using UnityEngine;

public class Autorotation : MonoBehaviour
{
    Transform       _tr;

    void            Start()
    {
        _tr = transform;
    }
    
    void            Update()
    {
        _tr.localEulerAngles = new Vector3(_tr.localEulerAngles.x, _tr.localEulerAngles.y + 180 * Time.deltaTime, _tr.localEulerAngles.z);
    }
}
