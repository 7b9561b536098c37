using UnityEngine;

public class DisplayPictograms : MonoBehaviour
{
    public Animator _anim;

    // Use this for initialization
    void Start()
    {
        // Speed 0 holds the animation on its first frame until Display is called.
        _anim.speed = 0.0f;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Display()
    {
        _anim.speed = 1;
    }
}
