using UnityEngine;

public class LookAt : MonoBehaviour
{

    public Transform _target;

    private Transform _tr;

    // Use this for initialization
    void Start()
    {
        _tr = transform;
    }

    // Update is called once per frame
    void Update()
    {
        // Turns toward the target every frame; _target must be assigned or this throws.
        _tr.LookAt(_target.position);
    }
}
