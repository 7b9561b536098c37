/*
 * Pulls pooled balls toward this object each frame while _isOn is set. Only balls whose BallLife
 * reports IsVirgin are affected; a ball missing BallLife is logged but still pulled.
 */
using UnityEngine;

public class Magnet : MonoBehaviour
{
    public bool         _isOn;
    public float        _effectDistance;
    public float        _intensity;

    private Transform   _tr;

    void Start ()
    {
        _tr = transform;
        
        // A negative radius is made positive, so the sign set in the inspector does not matter.
        if (_effectDistance < 0)
        {
            _effectDistance *= -1;
        }
    }
	
	void Update ()
    {
        if ( _isOn == false )
        {
            return;
        }

        // Uses the distance-weighted force; ApplyAttraction is the constant-strength variant.
        ApplyAttractionOld();
    }

    void ApplyAttraction()
    {
        foreach (PoolItem ball in PoolManager._activePool)
        {
            if (ball._ballScript == null)
            {
                Debug.LogError("Missing BallLife script on "+ball.name);
            }
            else if (ball._ballScript.IsVirgin() == false)
            {
                continue;
            }

            Vector3 dir = _tr.position - ball._transform.position;

            if (dir.magnitude < _effectDistance)
            {
                if (_effectDistance == 0)
                {
                    return;
                }

                dir.Normalize();
                // Applies the same velocity change at any distance inside the radius.
                ball._rigidbody.AddForce(dir * _intensity, ForceMode.VelocityChange);
            }
        }
    }

    void ApplyAttractionOld()
    {
        foreach (PoolItem ball in PoolManager._activePool)
        {
            if (ball._ballScript == null)
            {
                Debug.LogError("Missing BallLife script on "+ball.name);
            }
            else if (ball._ballScript.IsVirgin() == false)
            {
                continue;
            }

            Vector3 dir = _tr.position - ball._transform.position;

            if (dir.magnitude < _effectDistance)
            {
                if (_effectDistance == 0)
                {
                    return;
                }

                // Force grows quadratically from 0 at the edge of the radius. With _effectDistance
                // 4 and a ball 2 away, cstP is 0.5 and the force is 0.25 times _intensity.
                float cstP   = ((_effectDistance - dir.magnitude) / _effectDistance);
                float force  = Mathf.Pow(cstP,2);

                dir.Normalize();
                ball._rigidbody.AddForce(dir * force * _intensity, ForceMode.Force);
            }
        }
    }
}
