/*
 * Tracks one pooled basketball's life: its collisions with ground, rim and backboard, whether it
 * passes through the hoop trigger from above, and what a basket earns in each Globals.gameMode. A
 * basket can bring score, sounds, effects, extra time or faster launching. It is detected by
 * noting which side of the trigger's plane the ball is on when it enters, then checking that it
 * leaves on the other side. Top to bottom scores; bottom to top marks a reversed basket. After its
 * first ground touch the ball counts down lifetime and is passed to PoolManager. Finding the ring
 * and detecting baskets are both skipped on mobile.
 */
using UnityEngine;
using TMPro;

public class BallLife : MonoBehaviour {

    /// <summary>
    /// Counted from hits on colliders whose parent is named TerrainColliders; the first such hit
    /// starts the ttl countdown in Update.
    /// </summary>
    public int terrainTouchCount { get; private set; }
    public bool hasScored { get; private set; }
    public float lifetime;
    /// <summary>
    /// Lets one ball score again on each later top-to-bottom pass instead of only once.
    /// </summary>
    public bool infiniteScoring;
    public bool isGolden;

    private float ttl;
    private int id;
    private bool enterFromTop;
    private Collider ring = new Collider();
    private Vector3 lastPos = Vector3.one;
    private int collisionCount;
    /// <summary>
    /// -1 means the ball has not touched the rim or hoop yet; otherwise it holds Timer.GetTime()
    /// from that first touch.
    /// </summary>
    private float firstHoopCollisionTime = -1f;

    private TextMeshPro _grabFeedback;
    /// <summary>
    /// Static, so every ball shares it, and the camera search runs only while it is still unset.
    /// </summary>
    private static Transform _camTr;
    private VertexGradient _vertexGradient;
    public PoolItem _poolItem;

    void Awake()
    {
        if (_camTr == null)
        {
            GameObject cam = GameObject.FindWithTag("MainCamera");
            if (cam == null)
            {
                Debug.LogError("No MainCamera found");
            }
            else
            {
                _camTr = cam.transform;
            }
        }
    }

    private int numberEnter;
    private int numberExit;
    private int numberEnterTop;
    private int numberExitBottom;

    private SphereCollider ringSphere = new SphereCollider();

    void            Start()
    {
        _vertexGradient = new VertexGradient();

        tag = "Ball";
        if (!Globals.isMobile)
        {
            GetHoop();
        }
        Reset();
    }

    void            Update()
    {
        if (terrainTouchCount > 0)
        {
            // Counts down only after ground contact; once ttl is below zero the ball is passed to
            // PoolManager.DestroyItemFromBallLife.
            ttl -= Time.deltaTime;
            if (ttl < 0)                
                PoolManager.DestroyItemFromBallLife(this);
        }
    }

    public void OnCollisionStay(Collision collision)
    {
        // GrabBonus turns positive once more than half a shot interval has passed since the first
        // hoop touch. While any contact persists after that, the label is created once and then
        // updated on every stay callback.
        int grabBonus = GrabBonus();
        // Live rim-hold label, shown only while the ball is still in play and has not scored, and
        // only where the hoop was found (not on mobile).
        if (grabBonus > 0 && !hasScored && terrainTouchCount < 1 && null != ringSphere)
        {
            if (null == _grabFeedback)
            {
                // Created at offset 1 with an empty label, then reparented to the ball and
                // stripped of its Animator, so it follows the ball and only its text changes.
                Transform feedbackTr = AddScoreVisualFeedback(string.Empty, grabBonus, 1, PoolManager._rimshotFeedbackColor);
                feedbackTr.SetParent(transform, false);
                _grabFeedback = feedbackTr.GetComponentInChildren<TextMeshPro>();

                Animator anim = feedbackTr.GetComponent<Animator>();
                if (null != anim)
                {
                    Destroy(anim);
                }
            }
            else
            {
                if (null != ringSphere)
                {
                    // Kept just above the ball along the ring's up axis, facing the same way as
                    // the ring.
                    _grabFeedback.transform.position = transform.position + ringSphere.transform.up / 5.5f;
                    _grabFeedback.transform.forward = ringSphere.transform.forward;
                }
                _grabFeedback.text = "+" + grabBonus.ToString();
            }
        }
    }

    private void OnCollisionExit(Collision collision)
    {
        // Ending any contact removes the live rim-hold label, so it shows only while something is
        // touching the ball.
        if (null != _grabFeedback)
        {
            Destroy(_grabFeedback.transform.parent.parent.gameObject);
            _grabFeedback = null;
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        // Every collision counts, parented or not; a basket with zero collisions is a swish.
        collisionCount++;
        Transform parentTr = collision.transform.parent;
        if (parentTr != null)
        {
            // Impact loudness grows with the square of the speed divided by 15 and caps at 1: a
            // speed of 7.5 gives 0.25, and 15 or more gives 1.
            float volume = Mathf.Min(1.0f, Mathf.Pow(collision.relativeVelocity.magnitude / 15f, 2));
            if (parentTr.name == "TerrainColliders")
            {
                terrainTouchCount++;
                GameObject obj;
                obj = Instantiate(Resources.Load("Sounds/GroundImpact"), transform.position, Quaternion.identity) as GameObject;
                float finalVol = 0.9f * volume;
                obj.GetComponentInChildren<AudioSource>().volume = finalVol;

                // In ultimate mode, the first ground touch of a ball that has not scored advances
                // the phase during play, so a single miss moves the game on.
                if (terrainTouchCount == 1 && !hasScored)
                {
                    if (Globals.gameMode == "ultimate" && Globals.phase == Phase.Playing)
                    {
                        PhaseManager.instance.NextPhase();
                    }
                }

                if (null != _grabFeedback)
                {
                    // The label hangs two levels below the feedback root, so the root is destroyed.
                    Destroy(_grabFeedback.transform.parent.parent.gameObject);
                    _grabFeedback = null;
                }
            }
            else
            {
                string colliderName = collision.transform.name;
                if (colliderName == "RingCollider" || colliderName == "Hoop")
                {
                    // Only the first rim or hoop touch is recorded; GrabBonus and rimshotDuration
                    // measure from it.
                    if (firstHoopCollisionTime == -1f)
                    {
                        firstHoopCollisionTime = Timer.instance.GetTime();
                    }
                }
                if (colliderName == "RingCollider")
                {
                    GameObject obj;
                    obj = Instantiate(Resources.Load("Sounds/RimImpact"), collision.transform.position, Quaternion.identity) as GameObject;
                    float finalVol = 0.1f + 0.2f * volume;
                    obj.GetComponentInChildren<AudioSource>().volume = finalVol;
                }
                else if (colliderName == "HoopBackboard")
                {
                    // The glass breaks only in survival during play, when there is a contact point
                    // and the impulse exceeds 10; lighter hits play the normal backboard sound.
                    if ("survival" == Globals.gameMode
                        && (Globals.phase == Phase.WaitingForLastBall || Globals.phase == Phase.Playing)
                        && collision.contacts.Length > 0
                        && collision.impulse.magnitude > 10f)
                    {
                        GameObject obj;
                        obj = Instantiate(Resources.Load("Sounds/GlassBreak"), collision.transform.position, Quaternion.identity) as GameObject;
                        float finalVol = 0.6f;
                        obj.GetComponentInChildren<AudioSource>().volume = finalVol;

                        Globals.impactsCount++;
                        Transform hoopTr = GameObject.FindWithTag("Hoop").transform;
                        
                        Vector3 pos = collision.contacts[0].point;
                        GameObject screenImpact = Instantiate(Resources.Load("Impact"), pos, Quaternion.identity) as GameObject;
                        // The crack decal is parented to the hoop so it moves with it. It is
                        // scaled by a random factor from 1.5 to 3, laid along the contact normal
                        // and spun randomly about it.
                        screenImpact.transform.SetParent(hoopTr);
                        screenImpact.transform.localScale *= (Random.value * 1.5f + 1.5f);
                        screenImpact.transform.up = collision.contacts[0].normal;
                        screenImpact.transform.Rotate(screenImpact.transform.up, Random.value * 360f);
                        screenImpact.GetComponent<Renderer>().material.mainTexture = ImpactGenerator.GetRandomTexture();
                        PhaseManager.instance.StoreBackboardImpact(screenImpact);
                    }
                    else
                    {
                        GameObject obj;
                        obj = Instantiate(Resources.Load("Sounds/BackboardImpact"), collision.transform.position, Quaternion.identity) as GameObject;
                        // Backboard volume ranges from 0.3 to 0.6 with impact speed.
                        float finalVol = 0.3f + 0.3f * volume;
                        obj.GetComponentInChildren<AudioSource>().volume = finalVol;
                    }
                }
            }
        }
    }

    private void GetHoop()
    {
        GameObject hoop;
        hoop = GameObject.FindWithTag("Hoop");
        // Score labels need ringSphere, and the as-cast leaves it null when the found ring
        // collider is not a SphereCollider.
        ring = hoop.transform.FindChild("HoopRing/RingCenter").gameObject.GetComponent<Collider>();
        if (ring != null)
        {
            ringSphere = ring as SphereCollider;
        }
    }

    private void OnTriggerEnter(Collider goal)
    {
        if (!Globals.isMobile)
        {
            Plane plane = new Plane(goal.transform.up, goal.transform.position);
            // Records whether the ball entered on the side of the trigger plane that its up axis
            // points to.
            enterFromTop = plane.GetSide(transform.position);
        }
    }

    private void OnTriggerExit(Collider goal)
    {
        if (!Globals.isMobile)
        {
            if (enterFromTop)
            {
                if (Globals.phase == Phase.Playing || Globals.phase == Phase.WaitingForLastBall)
                {
                    if (!hasScored || infiniteScoring)
                    {
                        Plane plane = new Plane(goal.transform.up, goal.transform.position);
                        // Entered above and now below means a real basket, marked so it cannot
                        // score again unless infiniteScoring is set.
                        if (!plane.GetSide(transform.position))
                        {
                            hasScored = true;

                            if (collisionCount == 0)
                            {
                                Globals.swishCount++;
                                // Random.Range with ints excludes the upper bound, so this picks
                                // Swish1 or Swish2; baskets with any collision use Swish3.
                                Instantiate(Resources.Load("Sounds/Swish" + Random.Range(1, 3).ToString()), goal.transform.position, Quaternion.identity);
                            }
                            else
                            {
                                Instantiate(Resources.Load("Sounds/Swish3"), goal.transform.position, Quaternion.identity);
                            }

                            if (Globals.gameMode == "arcade" || Globals.gameMode == "multiplayer")
                            {
                                // Only these modes show the floating score breakdown, through
                                // ScoreCalculator(true).
                                Globals.playerScore += ScoreCalculator(true);
                                ScoreBoard.Instance.Score();
                            }
                            else if (Globals.gameMode == "survival")
                            {
                                ScoreBoard.Instance.Score();
                                // Survival adds time instead of points: one launch interval at the
                                // current speed, scaled by the basket's score over 100 and clamped
                                // to between 1.01 and maxTimeMult. A plain 100-point basket gives
                                // 1.01; a 170-point basket with a combo and a swish gives 1.7
                                // while homeScore is 0.
                                float timeGain = Launcher.singleton.shotInterval / Launcher.singleton._launchSpeed;
                                // The ceiling falls by 0.1 per 20 of homeScore, so at a homeScore
                                // of 100 it is 1.5.
                                float maxTimeMult = 2f - (0.1f * (Globals.homeScore / 20));
                                float timeMult = Mathf.Clamp(ScoreCalculator() / 100f, 1.01f, maxTimeMult);
                                Timer.instance.AddTime(timeGain * timeMult);

                                // Each multiple of 20 in homeScore speeds launching by 0.2;
                                // ultimate, below, adds 0.1 per multiple of 50 above 99.
                                if (Globals.homeScore % 20 == 0)
                                {
                                    Launcher.singleton._launchSpeed += 0.2f;
                                }
                            }
                            else if (Globals.gameMode == "ultimate")
                            {
                                Globals.playerScore += 1;
                                ScoreBoard.Instance.Score();

                                if (Globals.homeScore > 99 && Globals.homeScore % 50 == 0)
                                {
                                    Launcher.singleton._launchSpeed += 0.1f;
                                }
                            }

                            if (null != _grabFeedback)
                            {
                                Destroy(_grabFeedback.transform.parent.parent.gameObject);
                                _grabFeedback = null;
                            }

                            // Adds the time from the first hoop touch to now. With no hoop touch,
                            // the -1 sentinel minus a non-negative time is negative, so nothing is
                            // added.
                            Globals.rimshotDuration += Mathf.Max(0f, firstHoopCollisionTime - Timer.instance.GetTime());

                            if (isGolden)
                            {
                                Instantiate(Resources.Load("GoldenShine"), goal.transform.position, goal.transform.rotation);
                                Instantiate(Resources.Load("Sounds/GoldenGoal"), goal.transform.position, Quaternion.identity);
                            }
                            else
                            {
                                Instantiate(Resources.Load("Shine"), goal.transform.position, goal.transform.rotation);
                                Instantiate(Resources.Load("Sounds/Goal"), goal.transform.position, Quaternion.identity);
                            }

                            // Power ups
                            if (_poolItem._bonusParticle.activeSelf)
                            {
                                // A ball showing its bonus particle grants a power-up. Survival
                                // always grows the rim; other modes pick Rugby 20%, GrowRim 40% or
                                // FastLaunch 40% of the time.
                                if ("survival" == Globals.gameMode)
                                {
                                    BonusManager.GrowRim();
                                }
                                else
                                {
                                    float chance = Random.value;
                                    if (chance < 0.2f)
                                    {
                                        BonusManager.Rugby();
                                    }
                                    else if (chance < 0.6f)
                                    {
                                        BonusManager.GrowRim();
                                    }
                                    else
                                    {
                                        BonusManager.FastLaunch();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Entered from below and left above means a reversed basket. It sets hasScored, so
                // the ball can no longer earn points, but it gives none itself.
                if (Globals.phase == Phase.Playing || Globals.phase == Phase.WaitingForLastBall)
                {
                    if (!hasScored || infiniteScoring)
                    {
                        Plane plane = new Plane(goal.transform.up, goal.transform.position);
                        if (plane.GetSide(transform.position))
                        {
                            hasScored = true;
                            Instantiate(Resources.Load("Sounds/ReversedBasket"), goal.transform.position, Quaternion.identity);
                        }
                    }
                }
            }

            // Cleared on every exit, so the next pass needs a fresh entry reading.
            enterFromTop = false;
        }
    }

    /// <summary>
    /// Also advances combo state in Globals, so call it once per basket.
    /// </summary>
    int ScoreCalculator(bool visualFeedback_ = false)
    {
        // Example total: ball 100 plus combo 40 plus swish 30 gives 170. Labels stack upward only
        // for nonzero parts, with Combo at offset 0 and Swish at offset 1.
        int ballScore = SCORE_ball;
        int combo = ComboManager();
        int swishBonus = NoCollisionBonus();
        int grabBonus = GrabBonus();
        int rugbyBonus = RugbyBonus();
        int goldenBonus = GoldenBonus();

        // The combo update above runs even without visual feedback, so survival's call also
        // advances combos.
        if (visualFeedback_)
        {
            if (null == ringSphere)
            {
                Debug.LogError("Can't display visual feedback for " + name + ": no hoop found.");
            }
            else
            {
                int offset = 0;
                if (combo > 0)
                {
                    AddScoreVisualFeedback("Combo", combo, offset, PoolManager._comboFeedbackColor);
                    offset++;
                }
                if (swishBonus > 0)
                {
                    AddScoreVisualFeedback("Swish", swishBonus, offset, PoolManager._swishFeedbackColor);
                    offset++;
                }
                if (goldenBonus > 0)
                {
                    AddScoreVisualFeedback("Golden", goldenBonus, offset, PoolManager._goldenFeedbackColor);
                    offset++;
                }
                if (rugbyBonus > 0)
                {
                    AddScoreVisualFeedback("Football", rugbyBonus, offset, PoolManager._rugbyFeedbackColor);
                    offset++;
                }
                if (grabBonus > 0)
                {
                    AddScoreVisualFeedback("Rimshot", grabBonus, offset, PoolManager._rimshotFeedbackColor);
                    offset++;
                }
            }
        }
        return ballScore + combo + swishBonus + grabBonus + rugbyBonus + goldenBonus;
    }

    private static int SCORE_ball = 100;
    /// <summary>
    /// Each step of an unbroken combo adds a fifth of a ball score, which is 20 points.
    /// </summary>
    private static float SCORE_combo = 0.2f;

    int ComboManager()
    {
        // A combo continues only when this ball's id directly follows the last scoring ball's id.
        // If ids 5, 6 and 7 score in a row after a reset, ball 6 has size 1 and adds 20, and ball
        // 7 has size 2 and adds 40.
        if (id - Globals.lastComboBallID == 1)
        {
            Globals.currentComboSize++;
            Globals.totalComboSize++;
            if (Globals.currentComboSize > Globals.longestCombo)
            {
                Globals.longestCombo = Globals.currentComboSize;
            }
        }
        else
        {
            Globals.currentComboSize = 0;
        }
        Globals.lastComboBallID = id;

        return (int)(Globals.currentComboSize * SCORE_ball * SCORE_combo);
    }

    int NoCollisionBonus()
    {
        if (collisionCount == 0)
        {
            return 30;
        }
        return 0;
    }

    int GrabBonus()
    {
        // firstHoopCollisionTime minus now is positive only when GetTime has fallen since the
        // first hoop touch. Example: with shotInterval 2 and a difference of 1.3, the 1-second
        // threshold is passed and the bonus is 100*1.3/2 = 65, rounded up to 70.
        if (firstHoopCollisionTime != -1f && firstHoopCollisionTime - Timer.instance.GetTime() > Launcher.singleton.shotInterval / 2)
        {
            float bonus = SCORE_ball * (firstHoopCollisionTime - Timer.instance.GetTime()) / Launcher.singleton.shotInterval;
            bonus = Mathf.Ceil(bonus / 10f) * 10;
            return (int)bonus;
        }
        return 0;
    }

    int RugbyBonus()
    {
        PoolItem pool = GetComponent<PoolItem>();
        if (null == pool)
        {
            Debug.LogError("The ball " + name + " has no PoolItem attached.");
        }
        else if (pool._ballType == BallType.Rugby)
        {
            return 50;
        }
        return 0;
    }

    int GoldenBonus()
    {
        if (isGolden)
        {
            return SCORE_ball * 2;
        }
        return 0;
    }

    Transform AddScoreVisualFeedback(string text_, int points_, int offset_, Color color_)
    {
        Vector3 hoopPos = ringSphere.transform.position;
        Vector3 hoopUp = ringSphere.transform.up;
        Vector3 hoopForward = ringSphere.transform.forward;

        // Each offset step lifts the label 0.07 along the ring's up axis, and every label sits 0.2
        // in front of the ring.
        GameObject visualFeedback = (GameObject)Instantiate(Resources.Load("VisualFeedbackFixed"), hoopPos + hoopUp * 0.07f * offset_ + hoopForward * 0.2f, Quaternion.identity);
        // Parented to the camera with its world position kept, then turned toward the camera.
        visualFeedback.transform.SetParent(_camTr, true);
        visualFeedback.transform.LookAt(_camTr);

        TextMeshPro tmp = visualFeedback.GetComponentInChildren<TextMeshPro>();
        if (null == tmp)
        {
            Debug.LogError("Can't find TextMeshPro on " + visualFeedback.name);
        }
        else
        {
            // Set text.
            tmp.text = "<size=-12>" + text_ + "</size> +" + points_;

            // Set gradient color
            VertexGradient grad = new VertexGradient();
            // Each corner moves toward white in eighths of the gap. A red channel of 0.2 gives
            // steps of 0.1, so top-left is 0.2, top-right and bottom-left are 0.6, and
            // bottom-right is 0.9.
            float red = (1f - color_.r) / 8f;
            float green = (1f - color_.g) / 8f;
            float blue = (1f - color_.b) / 8f;
            Color clr = new Color(red, green, blue);
            grad.topLeft = color_;
            grad.topRight = color_ + 4 * clr;
            grad.bottomLeft = color_ + 4 * clr;
            grad.bottomRight = color_ + 7 * clr;
            tmp.colorGradient = grad;
        }

        // Handle LookAt on fixed prefabs
        if (visualFeedback.name.Contains("Fixed"))
        {
            // Points the LookAt component at the camera when the instance name contains Fixed, as
            // clones of the VisualFeedbackFixed prefab do.
            LookAt look = visualFeedback.GetComponentInChildren<LookAt>();
            if (null != look && null != _camTr)
            {
                look._target = _camTr;
            }
        }

        return visualFeedback.transform;
    }

    public bool IsVirgin()
    {
        // True only while the ball has neither scored nor touched the ground.
        return !hasScored && terrainTouchCount == 0;
    }

    public void SetID(int _id)
    {
        // ComboManager compares this id with the last scoring ball's id to decide whether a combo
        // continues.
        id = _id;
    }

    public void Reset()
    {
        // Restores the per-throw state and removes any leftover rim-hold label; id is left as
        // SetID set it.
        ttl = lifetime;
        enterFromTop = false;
        hasScored = false;
        terrainTouchCount = 0;
        collisionCount = 0;
        firstHoopCollisionTime = -1f;

        if (null != _grabFeedback)
        {
            Destroy(_grabFeedback.transform.parent.parent.gameObject);
            _grabFeedback = null;
        }
    }
}
