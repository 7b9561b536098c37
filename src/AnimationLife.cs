/*
 * Destroys its whole GameObject, not just this component, when DestroyMe is called.
 */
using UnityEngine;

public class AnimationLife : MonoBehaviour {

    public void DestroyMe()
    {
        Destroy(gameObject);
    }
}
