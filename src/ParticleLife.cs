/*
 * Keeps this object's parent moved to a hoop's ring centre every frame and, except on mobile,
 * destroys that parent once the particle system is no longer alive.
 */
using UnityEngine;

public class ParticleLife : MonoBehaviour {

    Transform _parent;
    ParticleSystem _particleSystem;

    // Use this for initialization
    void Start()
    {
        GameObject go = GameObject.FindWithTag("Hoop");
        // If this path finds nothing, _parent stays null and Update skips the following.
        _parent = go.transform.FindChild("HoopRing/RingCenter");

        _particleSystem = GetComponent<ParticleSystem>();
        if (_particleSystem == null)
            _particleSystem = GetComponentInChildren<ParticleSystem>();
    }

    // Update is called once per frame
    void Update()
    {
        if (_parent != null)
        {
            // Moves the parent rather than this transform, so the whole group tracks the ring.
            transform.parent.position = _parent.position;
            transform.parent.rotation = _parent.rotation;
        }

        if (!Globals.isMobile)
        {
            if (!_particleSystem.IsAlive())
            {
                // Destroying the parent also removes this object.
                Destroy(transform.parent.gameObject);
            }
        }
    }
}
