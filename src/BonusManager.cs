/*
 * Runs three timed bonuses: a larger rim, rugby balls and faster, locked launches. Each bonus
 * keeps an end time, with -1 meaning off. Update restores the normal setting once its end time is
 * reached. The static methods need the single instance to have woken, and Start needs a
 * Hoop-tagged object.
 */
using UnityEngine;

/// <summary>
/// Bonuses won with a bonus ball. Each lasts _duration seconds, and the scoreboard's indicator is on
/// while one is.
/// </summary>
public class BonusManager : MonoBehaviour
{
    private static BonusManager instance { get; set; }

    public float _duration;
    public float _rimScale;
    public float _launchSpeedFactor;

    private Transform _ring;
    private Vector3 _ringScale;
    private float _launchSpeed;

    /// <summary>
    /// Winning a bonus again sets its end time to now plus _duration, which extends a running
    /// bonus.
    /// </summary>
    private float _growRimEnd = -1f;
    private float _rugbyEnd = -1f;
    private float _fastLaunchEnd = -1f;

    void Awake()
    {
        if (instance != null)
        {
            DestroyImmediate(this);
            return;
        }

        instance = this;
    }

    void Start()
    {
        _ring = GameObject.FindWithTag("Hoop").transform.FindChild("HoopRing");
        _ringScale = _ring.localScale;
    }

    void Update()
    {
        // The >= test ends a bonus on the first frame at or after its end time.
        if (_growRimEnd >= 0f && Time.time >= _growRimEnd)
        {
            _growRimEnd = -1f;
            _ring.localScale = _ringScale;
            RefreshIndicator();
        }

        if (_rugbyEnd >= 0f && Time.time >= _rugbyEnd)
        {
            _rugbyEnd = -1f;
            Launcher.singleton.SetDefaultBallType(BallType.Standard);
            RefreshIndicator();
        }

        if (_fastLaunchEnd >= 0f && Time.time >= _fastLaunchEnd)
        {
            _fastLaunchEnd = -1f;
            Launcher.singleton._launchSpeed = _launchSpeed;
            Launcher.singleton.SetLock(false);
            RefreshIndicator();
        }
    }

    /// <summary>
    /// The ring scales up, and its RingCenter trigger with it. A bonus won again while on lasts
    /// longer.
    /// </summary>
    public static void GrowRim()
    {
        // The scale is taken from the size saved in Start, so repeats do not stack: with a factor
        // of 1.5, the ring stays at 1.5x, not 2.25x.
        instance._ring.localScale = instance._ringScale * instance._rimScale;
        instance._growRimEnd = Time.time + instance._duration;
        instance.RefreshIndicator();
    }

    public static void Rugby()
    {
        Launcher.singleton.SetDefaultBallType(BallType.Rugby);
        instance._rugbyEnd = Time.time + instance._duration;
        instance.RefreshIndicator();
    }

    public static void FastLaunch()
    {
        // The base speed is saved only when the bonus is not already running. With a base of 10
        // and a factor of 1.5, the speed stays 15 on a repeat and returns to 10 at the end.
        if (instance._fastLaunchEnd < 0f)
        {
            instance._launchSpeed = Launcher.singleton._launchSpeed;
        }
        Launcher.singleton._launchSpeed = instance._launchSpeed * instance._launchSpeedFactor;
        Launcher.singleton.SetLock(true);
        instance._fastLaunchEnd = Time.time + instance._duration;
        instance.RefreshIndicator();
    }

    private void RefreshIndicator()
    {
        // The indicator is on while any of the three end times is set.
        ScoreBoard.Instance.SetBonusIndicatorState(_growRimEnd >= 0f || _rugbyEnd >= 0f || _fastLaunchEnd >= 0f);
    }
}
