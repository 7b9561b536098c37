/*
 * Slides this object from its start position to a point _distance units to the world left after a
 * collider has stayed in its trigger long enough, and slides it back when that collider leaves.
 */
using UnityEngine;

public class ApprochView : MonoBehaviour
{
    public float _distance;
    public float _speed = 3;
    public float _delayToTrigger = 0.5f;

    private Transform _tr;
    private Vector3 _desiredPos;
    private Vector3 _hiddenPos;
    private Vector3 _displayedPos;

    private float _focusTime;

    private void Start()
    {
        _tr = transform;
        _hiddenPos = (_tr != null) ? _tr.position : Vector3.zero;
        _displayedPos = _hiddenPos + Vector3.left * _distance;

        _desiredPos = _hiddenPos;
    }

    private void Update()
    {
        Vector3 translation = _desiredPos - _tr.position;
        if (translation.magnitude > 0.1f)
        {
            // Moves _speed times deltaTime of the remaining gap each frame, so the motion eases
            // out and stops within 0.1 units.
            _tr.position += _speed * Time.deltaTime * translation;
        }
    }

    public void OnTriggerStay(Collider other)
    {
        // Stay time builds only outside the listed phases. Once the delay is reached,
        // leaderboardWatched is bumped on every further stay callback, not just once.
        if (Globals.phase != Phase.Away &&
            Globals.phase != Phase.WarmUp &&
            Globals.phase != Phase.Playing &&
            Globals.phase != Phase.WaitingForLastBall &&
            Globals.phase != Phase.AchievementDisplay)
        {
            _focusTime += Time.deltaTime;
        }
        if (_focusTime >= _delayToTrigger)
        {
            Track.leaderboardWatched++;
            _desiredPos = _displayedPos;
        }
    }

    public void OnTriggerExit(Collider other)
    {
        _focusTime = 0;
        _desiredPos = _hiddenPos;
    }
}
