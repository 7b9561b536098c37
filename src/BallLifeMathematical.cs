/*
 * Detects baskets geometrically on the server. Each frame, a ball checks whether its path since
 * the previous frame crossed the hoop ring's plane from the up side to the down side, and whether
 * the crossing point lies within ringRadius of the ring centre. A hit adds points to
 * Globals.playerScore through ScoreCalculator and its three bonus helpers, then notifies the
 * scoreboard and spawns effects. The ring collider and its last pose are static and shared by
 * every ball; the first ball that runs in a frame refreshes them after its own test. Collisions
 * drive the bonuses, the impact sounds and the lifetime countdown.
 */
using UnityEngine;
using System;
using Random=UnityEngine.Random;

public class BallLifeMathematical : MonoBehaviour {
    public bool debug = false;

    public float lifetime; //We need to keep the ball alive for a few seconds since it drop randomly.

    static float ringRadius = 0.275f; //Left hoop colliders({2.1 * (0.035-0.015)}) + round part from the HoopRing * 2({0.074 * 2}) + 50% of the ball size({0.25 * 0.5}).

    int id;

    public bool infiniteScoring = false;

    /// <summary>
    /// Time of the latest collision with anything not under TerrainColliders, rewritten on each
    /// such hit. -1 means there was none, which switches GrabBonus off.
    /// </summary>
    float firstHoopCollisionTime = -1;

    /// <summary>
    /// Frame of the last ring pose snapshot. It is static so the pose is stored once per frame
    /// however many balls run, and it stays -1 until the first snapshot exists.
    /// </summary>
    static int lastFrameCheck = -1;

    bool enterFromTop = false;
    bool hasScored;

    static int SCORE_ball = 100;
    static float SCORE_combo = 0.2f;

    int terrainTouchCount = 0;
    /// <summary>
    /// Counts every collision, terrain and hoop alike; any non-zero value cancels NoCollisionBonus.
    /// </summary>
    int collisionCount = 0;

    int numberEnter = 0;
    int numberExit = 0;

    int numberEnterTop = 0;
    int numberExitBottom = 0;

    //    Raycast between the ball and the plan
    Vector3 lastBallPos = Vector3.zero;

    /// <summary>
    /// Found once by GetHoop and shared by all balls; Update retries the search every frame while
    /// it is null.
    /// </summary>
    static SphereCollider ringSphere;
    static Vector3 lastRingSpherePos;
    static Vector3 lastRingSphereUp;

    bool drawGizmos;
    Vector3 posOnPlan;

    void Start() {
        tag = "Ball";

        if(Network.isServer) {
            lastBallPos = transform.position;
            GetHoop();
        }
    }

    void Update() {
        drawGizmos = false;

        //    Lifetime countdown
        if(terrainTouchCount > 0) {
            // The countdown starts only after the first terrain touch, so a ball still in the air
            // or on the rim never expires; with lifetime 3 the ball goes about 3 seconds after
            // first landing.
            lifetime -= Time.deltaTime;

            if(lifetime < 0) {
                Destroy(gameObject);
            }
        }
        
        if(Network.isServer) {
            if(ringSphere != null) {

                // Skips the test until both a ring snapshot and a previous ball position exist, so
                // the first frame never casts from the origin.
                if(lastFrameCheck != -1 && lastBallPos != Vector3.zero) {

                    // hasScored stops a ball from scoring twice, unless infiniteScoring is set.
                    if(!hasScored || infiniteScoring) {

                        Plane planSigned = new Plane(lastRingSphereUp, lastRingSpherePos);
                        // GetSide is true on the side the ring's up vector points to, so this
                        // passes only when the ball moved from above the plane to below it; an
                        // upward pass never scores.
                        if(planSigned.GetSide(lastBallPos) && !planSigned.GetSide(transform.position)) {

                            Vector3 lineVector = transform.position - lastBallPos;
                            Ray ray = new Ray(lastBallPos, lineVector);
                            float enter;
                            if(planSigned.Raycast(ray, out enter)) {

                                // Raycast gives the distance along the normalised ray, so the step
                                // is rescaled to that length; a straight drop from 0.1 above to
                                // 0.1 below gives enter 0.1 and a point exactly on the plane.
                                lineVector = lineVector * enter / lineVector.magnitude;
                                posOnPlan = lastBallPos + lineVector;

                                float distance = (ringSphere.transform.position - posOnPlan).magnitude;
                                // The distance uses the current ring centre, while the plane was
                                // built from the stored pose.
                                if(distance < ringRadius) {

                                    // In editor debug mode the game pauses on the hit and returns
                                    // before scoring, leaving hasScored false and lastBallPos
                                    // unchanged.
                                    if(debug && Application.isEditor) {
                                        drawGizmos = true;
                                        Debug.DrawLine(lastBallPos, transform.position, Color.blue);
                                        Debug.Break();
                                        return;
                                    }

                                    hasScored = true;

                                    ScoreCalculator();
                                    ScoreBoard.Instance.Score();

                                    var goalSound = Instantiate(Resources.Load("Sounds/Goal"), ringSphere.transform.position, Quaternion.identity); // Quaternion.identity -> no rotation
                                    Network.Instantiate(Resources.Load("Shine"), ringSphere.transform.position, ringSphere.transform.rotation, 0);
                                }
                            }
                        }
                    }
                }

                //    We want the last position of the sphere, so we keep it in memory
                if(Time.frameCount > lastFrameCheck) {
                    lastFrameCheck = Time.frameCount;

                    lastRingSpherePos = ringSphere.transform.position;
                    lastRingSphereUp = ringSphere.transform.up;
                }

                //    This is the last position of the ball, we are going to raycast againt the ring's plan
                lastBallPos = transform.position;
            } else {
                GetHoop();
            }
        }
    }

    void OnDrawGizmos() {
        if(drawGizmos) { //	debug
            SphereCollider ballS = (GetComponent<Collider>() as SphereCollider);
            Gizmos.color = Color.gray;
            Gizmos.DrawWireSphere(lastBallPos, ballS.radius / 2);
            Gizmos.color = Color.white;
            Gizmos.DrawWireSphere(transform.position, ballS.radius / 2);
            Gizmos.color = Color.blue;
            Gizmos.DrawCube(posOnPlan, Vector3.one / 100);
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(ringSphere.transform.position, ringRadius);
        }
    }

    void OnCollisionEnter(Collision collision) {
        collisionCount++;

        if(collision.transform.parent != null) {
            // Normalises impact speed to 0..1: a relative speed of 7.5 gives 0.5, and anything at
            // 15 or more is clamped to 1.
            float relativeVelocity = Mathf.Min(1f, collision.relativeVelocity.magnitude / 15.0f);
            if(collision.transform.parent.name == "TerrainColliders") {

                terrainTouchCount++;

                var groundImpactSound = Instantiate(Resources.Load("Sounds/GroundImpact"), transform.position, Quaternion.identity);
                // Ground volume spans 0.1 to 1.0, so the example above plays at 0.55.
                float soundVolume = 0.1f + 0.9f * relativeVelocity;
                (groundImpactSound as GameObject).GetComponentInChildren<AudioSource>().volume = soundVolume;
            } else {
                // Any non-terrain collider that has a parent counts here, not only the ring.
                firstHoopCollisionTime = Time.time;

                if(collision.transform.name == "RingCollider") {
                    var rimImpactSound = Instantiate(Resources.Load("Sounds/RimImpact"), collision.transform.position, Quaternion.identity);
                    // Rim volume spans only 0.1 to 0.3.
                    float soundVolume = 0.1f + 0.2f * relativeVelocity;
                    (rimImpactSound as GameObject).GetComponentInChildren<AudioSource>().volume = soundVolume;
                }
            }
        }
    }

    void GetHoop() {

        // Runs only on the server and only while the shared ring is unknown. A missing hoop or
        // RingCenter child just logs and leaves ringSphere null for the next retry.
        if(Network.isServer && ringSphere == null) {
            GameObject hoop = GameObject.FindWithTag("Hoop");
            if(!hoop) {
                Debug.LogError("No Hoop found.");
            } else {

                Transform ringSphereComponent = hoop.transform.FindChild("HoopRing/RingCenter");
                if(!ringSphereComponent) {
                    Debug.LogError("No Hoop/HoopRing/RingCenter found.");
                } else {
                    // The as-cast yields null if the RingCenter collider is not a sphere, which
                    // keeps the search going.
                    ringSphere = (ringSphereComponent.gameObject.GetComponent<Collider>() as SphereCollider);
                }
            }
        }
    }

    void ScoreCalculator() {
        // The total is 100 base plus the three bonuses; combo size 1, no collisions and no grab
        // give 100 + 20 + 30 + 0 = 150.
        int score = SCORE_ball;
        score += ComboManager();
        score += NoCollisionBonus();
        score += GrabBonus();

        Globals.playerScore += score;
    }

    int ComboManager() {
        // When this ball's id is exactly one more than the last scoring ball's id the combo grows,
        // and any other gap resets it to 0.
        if(id - Globals.lastComboBallID == 1) {
            Globals.currentComboSize++;

            if(Globals.currentComboSize > Globals.longestCombo) {
                Globals.longestCombo = Globals.currentComboSize;
            }
        } else {
            Globals.currentComboSize = 0;
        }

        Globals.lastComboBallID = id;

        // The bonus is size × 100 × 0.2, so size 0 adds nothing and size 3 adds 60.
        return (int) (Globals.currentComboSize * SCORE_ball * SCORE_combo);
    }

    int NoCollisionBonus() {
        if(collisionCount == 0) {
            return 30;
        }
        return 0;
    }

    int GrabBonus() {

        if(firstHoopCollisionTime != -1) {
            GameObject launcher = GameObject.FindGameObjectWithTag("Launcher");
            if(launcher == null) {
                Debug.LogError("No launcher found");
            }

            Launcher launcherScript = launcher.GetComponent<Launcher>();
            if(launcherScript == null) {
                Debug.LogError("No launcherScript found");
            }

            // Pays only when more than half a shot interval passed since the last hoop contact;
            // with an interval of 2 s and 1.5 s elapsed, it gives 100 × 1.5 / 2 = 75.
            if(Time.time - firstHoopCollisionTime > (launcherScript.shotInterval / 2)) {
                return (int) (SCORE_ball * (Time.time - firstHoopCollisionTime) / launcherScript.shotInterval);
            }
        }

        return 0;
    }

    public void SetID(int _id) {
        id = _id;
    }
}
