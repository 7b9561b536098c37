/*
 * Sets the Dance bool on every cheerleader Animator at once. If a second instance wakes, it
 * destroys itself, so the first stays the only one.
 */
using UnityEngine;

/// <summary>
/// Singleton. Turns the cheerleaders' dance on and off.
/// </summary>
public class CheerleaderManager : MonoBehaviour
{
    public static CheerleaderManager instance { get; private set; }

    public Animator[] _cheerleaders;

    void Awake()
    {
        if (instance != null)
        {
            DestroyImmediate(this);
            return;
        }

        instance = this;
    }

    public void SetDancingState(bool state_)
    {
        foreach (Animator anim in _cheerleaders)
        {
            anim.SetBool("Dance", state_);
        }
    }
}
