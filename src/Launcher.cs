/*
 * Spawns and fires balls from this object's position on a timer while the game is in the playing
 * phase. Balls come from PoolManager and are pushed along a slightly randomised forward direction.
 * Reset picks the golden-ball spacing for the current mode. Update counts shots through the static
 * nextID to decide when a golden ball, a survival-only bowling ball or a bonus-particle ball is
 * fired. SetLock swaps the per-shot random spread for one fixed offset. SetDefaultBallType sets
 * what is fired when no special ball applies, and LaunchBall is a separate networked path that
 * shares the same ID counter.
 */
using UnityEngine;

public class Launcher : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; a later instance removes only its own component and leaves this
    /// pointing at the first.
    /// </summary>
    public static Launcher singleton { get; private set; }
    
    public float _launchSpeed = 1f;
    public Platform _platform;

    public float shotInterval;      // Interval between shots in seconds.
    public float force;

    public float _launchedBalls;

    private const int _maxGoldenPool = 1;

    /// <summary>
    /// Shot ID at which the next golden ball is due; -1 means the first one has not been scheduled
    /// yet.
    /// </summary>
    private int nextGolden = -1;
    private float randAngle;
    private float nextShot;
    /// <summary>
    /// Static, so the count is shared across instances and is zeroed only by Reset; both Update and
    /// LaunchBall advance it.
    /// </summary>
    private static int nextID = 0;

    // MODE ARCADE
    private int firstGoldenArcade = 7;
    private int minGoldenIntervalArcade = 3;
    private int maxGoldenIntervalArcade = 10;

    // MODE SURVIVAL
    private int firstGoldenSurvival = 2;
    private int minGoldenIntervalSurvival = 18;
    private int maxGoldenIntervalSurvival = 22;

    private int firstGolden;
    private int minGoldenInterval;
    private int maxGoldenInterval;
    private int goldenPool;                 // Number of golden balls left before reaching the max number of golden balls that the player can destroy. 

    private BallType _defaultBallType = BallType.Standard;
    private bool _isAngleLocked;
    private Vector3 _lockedAngle;

    private void Awake()
    {
        if ( singleton != null )
        {
            DestroyImmediate(this);
            return;
        }

        singleton = this;
    }

    void Start()
    {
        Reset();
    }

	void Update ()
    {
        // There is no automatic fire on mobile or outside the playing phase, and a shotInterval of
        // zero or below disables the launcher.
        if ( Globals.isMobile || Globals.phase != Phase.Playing )
            return;

        if ( shotInterval <= 0 )
            return;

        // _launchSpeed scales the countdown: with shotInterval 2 and _launchSpeed 2, a ball leaves
        // every second.
        nextShot -= Time.deltaTime * _launchSpeed;

        if ( nextShot <= 0.0f )
        {
            nextShot = shotInterval;

            GameObject newBall = null;
            PoolItem item = null;

            // Ultimate mode skips golden and bowling selection and falls through to the default
            // type.
            if ( Globals.gameMode != "ultimate" )
            {
                // First next golden ball determination
                if ( nextID == firstGolden - minGoldenInterval && nextGolden == -1 )
                {
                    // Schedules the first golden ball minGoldenInterval shots before firstGolden.
                    // In arcade, at ID 7-3=4 the target becomes 4 plus Random.Range(3,10), whose
                    // integer max is exclusive, so an ID from 7 to 12. In survival, Reset raises
                    // firstGolden to 18, so scheduling happens at ID 0 and the target is 18 to 21.
                    DetermineNextGolden();
                }

                // The rescheduled target is at least minGoldenInterval shots ahead, so it cannot
                // match the current ID again.
                if ( nextGolden == nextID )
                {
                    DetermineNextGolden();      // randomise the next golden ball that will appear for the next batch. 

                    // Throw a golden ball if the goldenPool is not depleted (no limit in survival mode)
                    if ( Globals.gameMode == "arcade" || Globals.gameMode == "multiplayer" )
                    {
                        // Arcade and multiplayer allow _maxGoldenPool golden balls per Reset; once
                        // those are spent, a due golden shot falls through to the default type.
                        if ( goldenPool > 0 )
                        {
                            item = PoolManager.CreateItem( BallType.Golden );
                            goldenPool--;
                        }
                    }
                    else if ( Globals.gameMode == "survival" )
                    {
                        item = PoolManager.CreateItem( BallType.Golden );
                    }
                }

                // Randomise bowling ball spawing in survival mode exclusively.
                if ( Globals.gameMode == "survival" && item == null && Random.value < 0.25f )
                {
                    // Roughly one in four survival shots that are not golden becomes a bowling
                    // ball.
                    item = PoolManager.CreateItem( BallType.Bowling );
                }
            }
            
            // Return a ball of the launcher's original default type
            if ( item == null )
            {
                item = PoolManager.CreateItem( _defaultBallType );
            }          

            // A null result means the pool had nothing of the default type, so the shot is
            // skipped. nextShot has already been reset, so the next attempt waits a full interval.
            if (item == null)
            {
                Debug.LogWarning("Can't provide anymore items of X type.");
                return;
            }

            item._transform.position = transform.position;
            newBall = item._gameObject;

            // Activate Bonus ball particle effect
            bool activateBonus = (Globals.gameMode == "arcade" || Globals.gameMode == "multiplayer") && nextID % 10 == 0;
            activateBonus = activateBonus || (Globals.gameMode == "survival" && nextID % 30 == 0);
            // Bonus balls are IDs 10, 20, 30 and so on in arcade and multiplayer, and 30, 60 and
            // so on in survival. ID 0 is excluded even though 0 passes both modulo tests.
            activateBonus = activateBonus && nextID > 0;

            if (activateBonus)
            {
                if ( item._bonusParticle != null )
                    item._bonusParticle.SetActive( true );
                else
                    Debug.LogError("Missing Bonus Particle on " + item.name);
            }

            // The offset is added to the world-space forward vector and the sum is normalized, so
            // offsets tilt the direction without changing speed. Each axis of the random tilt lies
            // within plus or minus randAngle.
            Vector3 angle = transform.forward;

            if (_isAngleLocked)
            {
                angle += _lockedAngle;
            }
            else
            {
                float randX = Random.Range(-randAngle, randAngle);
                float randY = Random.Range(-randAngle, randAngle);
                float randZ = Random.Range(-randAngle, randAngle);
                angle.x += randX;
                angle.y += randY;
                angle.z += randZ;
            }

            angle.Normalize();
            // Bowling balls get 25.5 times the impulse given to other types.
            float BONUS = item._ballType == BallType.Bowling ? 25.5f : 1.0f;

            item._rigidbody.AddForce(angle * force * BONUS, ForceMode.Impulse);
            item._rigidbody.AddTorque(Random.onUnitSphere);
            item._ballScript.SetID(nextID);
            item._ballScript._poolItem = item;

            _launchedBalls++;
            nextID++;
        }
    }

    void DetermineNextGolden()
    {
        nextGolden = nextID + Random.Range(minGoldenInterval,maxGoldenInterval);
    }

    /// <summary>
    /// Networked launch that bypasses the pool: it loads the Ball prefab from Resources, applies
    /// the given impulse and tags the ball with the next shared ID.
    /// </summary>
    [RPC]
    public void LaunchBall(Vector3 position, Vector3 force)
    {
        // this method is used in Multiplayer mode
        GameObject ball = Instantiate(Resources.Load("Ball"), position, Quaternion.identity) as GameObject;
        ball.GetComponent<Rigidbody>().AddForce(force, ForceMode.Impulse);
        ball.GetComponent<BallLife>().SetID(nextID);
        nextID++;
    }

    public void Reset()
    {
        // Platform.None is logged as a setup error and coerced to Mobile, which gets the narrower
        // 0.042 spread.
        if ( _platform == Platform.None )
        {
            Debug.LogError("Wrong platform set in Launcher");
            _platform = Platform.Mobile;
        }
        if ( _platform == Platform.Console )
        {
            randAngle = 0.046f;  // if Console (because of higher power)
        }
        else
        {
            randAngle = 0.042f;
        }

        _launchSpeed      = 1.0f;
        _launchedBalls    = 0;
        nextGolden        = -1;

        // Survival and ultimate share the same golden spacing; any other mode keeps the values
        // left by the previous Reset.
        if ( Globals.gameMode == "arcade" || Globals.gameMode == "multiplayer" )
        {
            firstGolden = firstGoldenArcade;
            minGoldenInterval = minGoldenIntervalArcade;
            maxGoldenInterval = maxGoldenIntervalArcade;
        }
        else if ( Globals.gameMode == "survival" || Globals.gameMode == "ultimate" )
        {
            firstGolden = firstGoldenSurvival;
            minGoldenInterval = minGoldenIntervalSurvival;
            maxGoldenInterval = maxGoldenIntervalSurvival;
        }

        // Keeps DetermineNextGolden from passing Random.Range a max below its min.
        if ( maxGoldenInterval < minGoldenInterval )
        {
            Debug.LogError("maxGoldenInterval < minGoldenInterval");
            maxGoldenInterval = minGoldenInterval;
        }

        // Keeps the scheduling ID firstGolden - minGoldenInterval from going negative. For
        // survival, 2 - 18 = -16 triggers this, and firstGolden becomes 18 so scheduling happens
        // at ID 0.
        if ( firstGolden - minGoldenInterval < 1 )
        {
            Debug.LogWarning("firstGolden - minGoldenInterval < 1");
            firstGolden = minGoldenInterval;
        }

        goldenPool        = _maxGoldenPool;
        nextShot          = shotInterval;
        nextID            = 0;
    }

    public void SetDefaultBallType(BallType type_)
    {
        _defaultBallType = type_;
    }

    /// <summary>
    /// With state_ true, draws one fixed offset used for every shot until unlocked. With false, the
    /// old _lockedAngle stays stored but Update ignores it.
    /// </summary>
    public void SetLock(bool state_)
    {
        _isAngleLocked = state_;

        if (_isAngleLocked)
        {
            float step = 0.02f;
            // Each axis starts at +0.02. X flips with a 50% chance, Y may flip only if X did not,
            // and Z may flip only if Y did not, so two neighbouring axes are never both flipped.
            // For example, a flipped X gives (-0.02, 0.02, 0.02), because Z's draw only happens
            // when Y is left unflipped.
            float x = step;
            float y = step;
            float z = step;
            bool sameSign = false;

            // Half the time the lock is a small upward tilt only.
            if ( Random.value < 0.5f )
            {
                // Small Y offset ONLY.
                _lockedAngle = new Vector3(0,0.07f,0);
            }
            else
            {
                // Full direction offset.
                // There is (approximately) a 1 / 16 chance for 3x the same sign.

                if ( Random.value < 0.5f )
                {
                    x *= -1;
                    sameSign = true;
                }
                else
                {
                    sameSign = false;
                }

                if ( Random.value < 0.5f && sameSign == false )
                {
                    y *= -1;
                    sameSign = true;
                }
                else
                {
                    sameSign = false;
                }

                if ( Random.value < 0.5f && sameSign == false )
                {
                    z *= -1;
                    sameSign = true;
                }
                else
                {
                    sameSign = false;
                }

                _lockedAngle = new Vector3(x,y,z);
            }
        }
    }
}
