/*
 * Runs one caterpillar character as a state machine keyed by the static string currentActivity.
 * Taps on the floor, the bed or the caterpillar itself start coroutines that walk it over the
 * NavMesh, lift it, put it to bed, or make it sit and look around. Each long-running coroutine
 * copies one of the integer ID counters when it starts and quits once that counter has moved on.
 * activityChange bumps most of these counters, so switching activity cancels walks, turns, sits
 * and head movement already in progress. walkToPoint is the hub: it turns the body, hands the
 * target to an agent, and polls until arrival. It then sets walkToDestinationReached, which
 * tappedOnFloor, bedTapped and walkOrRun wait on, and after arrival checkForNextActivity chooses
 * food, dancing or sitting.
 */
using System;
using System.Collections;
using UnityEngine;
using Boo.Lang.Runtime;

[Serializable]
public partial class CaterpillarAI : MonoBehaviour
{
    /// <summary>
    /// Playback speed of the "Walk" clip and the NavMeshAgent speed for a plain walk. walkOrRun
    /// restores both to this value when a walk ends, and walkToPoint caps its turning speed at the
    /// smaller of this and 0.675.
    /// </summary>
    public float walkSpeed = 2;
    /// <summary>
    /// Speed used for a "Run" walk, and the speed handed to smoothTurn during bed climbs. With
    /// smoothTurn's formula 0.3 / (0.5 * speed), a value of 4 gives a 0.15 s smoothing time.
    /// </summary>
    public float runSpeed = 4;
    public float minRunDistance = 8;
    /// <summary>
    /// Arrival radius in world units. A walk ends when the XZ distance to the target, or the
    /// agent's remainingDistance, drops below it. snap() compares it squared, so 3 accepts snap
    /// points up to 9 in squared distance.
    /// </summary>
    public float endWalkZone = 3;
    public string CurrentActivity;

    /// <summary>
    /// Shared by every instance and read by every guard in this class; only activityChange writes
    /// it.
    /// </summary>
    [NonSerialized] public static string currentActivity = String.Empty;
    /// <summary>
    /// checkForNextActivity starts sit() only while this is null or empty; any other value makes it
    /// start nothing.
    /// </summary>
    public string nextActivityName = String.Empty;

    /// <summary>
    /// Parallel arrays: the animation at index i in snapAnimationNames belongs to the transform at
    /// index i here. addSnapTransform and removeSnapTransform change both together so the indices
    /// stay aligned.
    /// </summary>
    public Transform[] snapTransforms;
    public string[] snapAnimationNames;

    /// <summary>
    /// Spawned 0.85 units above the head once the caterpillar lies in bed. The instance is kept in
    /// sleepParticles and sent "die" by activityChange whenever the new activity is neither
    /// Sleeping nor LayingInBed.
    /// </summary>
    public GameObject sleepParticlesPrefab;
    public AudioClip[] munchingSounds;
    public AudioClip sitSound;

    /// <summary>
    /// While set, lookAround does not start, and a running lookAround leaves its environment-gazing
    /// loop.
    /// </summary>
    public Transform objectOfInterest;

    /// <summary>
    /// Found by name in Awake; tappedOnFloor moves it to the tap point at floor height when asked
    /// to display it.
    /// </summary>
    GameObject cursor;
    Animation cursorAnimation;

    /// <summary>
    /// Whether this agent is enabled works as a signal. tappedOnFloor drops taps while it is off
    /// outside the bed, walkToPoint backs up when it is off, and getNearestObjectWithTag only
    /// accepts a path while it is on.
    /// </summary>
    UnityEngine.AI.NavMeshAgent navMeshAgent;
    /// <summary>
    /// Child found by name in Awake and turned by lookAt and smoothLookAt within clamped angles. If
    /// it is null, both head methods return without doing anything.
    /// </summary>
    Transform headTransform;

    bool navigatingToBed;
    /// <summary>
    /// Set when a climb into the bed finishes or the caterpillar is dropped on the bed. Cleared
    /// only at the end of climbOffBedThentapOnFloor. While true, walkToPoint climbs off first and
    /// checkForNextActivity does nothing.
    /// </summary>
    bool isInBed;

    public Renderer closedEyeMeshRenderer;

    GameObject leafBoat;
    GameObject skateAgent;

    /// <summary>
    /// Sphere radius read in Awake; activityChange puts it back whenever the caterpillar leaves
    /// HangingOnVine.
    /// </summary>
    float initColliderRadius = 1;

    Animation caterpillarAnimation;

    Collider caterpillarCollider;

    /// <summary>
    /// Cancellation counters. A coroutine copies its counter into a local and stops as soon as the
    /// field differs, so incrementing a counter ends every older run of that coroutine.
    /// activityChange increments this one and the walk, turn, sit, look, eat, ball and bubble
    /// counters.
    /// </summary>
    int tappedOnFloorID;
    int eatID;
    int sitID;
    int walkToPointID;
    int walkOrRunID;
    /// <summary>
    /// Cleared at the start of each walkToPoint that does not divert to the bed, and set only by
    /// the walk that is still current when it finishes. tappedOnFloor, bedTapped and walkOrRun poll
    /// it.
    /// </summary>
    public bool walkToDestinationReached = false;
    /// <summary>
    /// When true at the end of a walk, snap() places the caterpillar instead of the plain "SitDown"
    /// crossfade. It is set by the in-bed branch of walkToPoint and by bedTapped.
    /// </summary>
    bool isSnappedToPoint = false;

    [NonSerialized] public static bool snapping;

    GameObject sleepParticles;

    [NonSerialized] public static bool isOnScreen = true;

    /// <summary>
    /// lookID ends older lookAround loops; smoothTurnID lets only the newest smoothTurn rotate the
    /// body.
    /// </summary>
    int lookID;
    int smoothTurnID;

    /// <summary>
    /// SmoothDamp state shared by every smoothLookAt call, so head motion stays continuous from
    /// frame to frame even when the target changes.
    /// </summary>
    Vector3 smoothLookVelocity = Vector3.zero;

    //chase bubbles
    public int chaseBallID;
    GameObject[] bubbles;
    int chaseBubblesID;

    int lookAtObjectOfInterestID;

    int ladyBugBumpID;

    int chaseRobotID;

    bool swingDraggedManually;

    //music box thing
    int funWhenPutOnMusicShape;
    Transform lastShapeOn;

    //baloons
    int floatOnBaloonsID;
    float floatDelta = 0;
    int numberOfFloatingBaloons;
    int floatOnBaloonsToID;

    int turnToID;

    public Collider[] floorColliders;

    //time-tracking

    [NonSerialized] public static float eatingTime;
    [NonSerialized]
    public static float gardeningTime;
    [NonSerialized] public static float chasingBallTime;
    [NonSerialized] public static float chasingBubblesTime;
    [NonSerialized] public static float chasingLadybugTime;
    [NonSerialized]
    public static float hangingOnVineTime;
    [NonSerialized]
    public static float floatingOnBoatTime;
    [NonSerialized]
    public static float paintingTime;

    /// <summary>
    /// Caches components before any other callback uses them. The cast to SphereCollider needs that
    /// component on the same object, because its radius is stored for activityChange to restore.
    /// </summary>
    public virtual void Awake()
    {
        navMeshAgent = (UnityEngine.AI.NavMeshAgent)GetComponent(typeof(UnityEngine.AI.NavMeshAgent));
        cursor = GameObject.Find("Cursor");
        // Find can return null; the cursor animation is only fetched when a cursor object exists.
        if (cursor != null)
            cursorAnimation = (Animation)cursor.GetComponent(typeof(Animation));

        headTransform = ObjectFinding.FindTransformInChildren(gameObject, "HeadHead");

        caterpillarAnimation = GetComponent<Animation>();

        caterpillarCollider = GetComponent<Collider>();

        // Putting "Lift" on layer 1 lets it play above layer-0 clips such as Walk and Sit rather
        // than competing with them inside one layer.
        caterpillarAnimation["Lift"].layer = 1;

        SphereCollider collider = (SphereCollider)GetComponent(typeof(SphereCollider));
        initColliderRadius = collider.radius;
    }



    /// <summary>
    /// Freezes the body on the first frame of "Hatch": enabling the state at time 0, calling Sample
    /// and disabling it again applies that pose without letting the clip advance. The agent is
    /// turned off so the body can sit at the egg offset and 0.84 scale, the values hatch() tweens
    /// away from.
    /// </summary>
    public virtual void getReadyToHatch()
    {
        caterpillarAnimation.Play("Hatch");
        caterpillarAnimation["Hatch"].time = 0;
        caterpillarAnimation["Hatch"].enabled = true;
        caterpillarAnimation.Sample();
        caterpillarAnimation["Hatch"].enabled = false;
        navMeshAgent.enabled = false;
        transform.position = new Vector3(0, 0.18f, 0.30f);
        transform.localScale = Vector3.one * 0.84f;
    }

    /// <summary>
    /// Plays the hatch sequence after getReadyToHatch, which left the agent off. The timeline runs
    /// as follows. The iTween move to the origin and scale up to 1 take 0.66 s. "ArchIdle" fades in
    /// at 1.10 s and "Sit" at 1.55 s. At 1.95 s blinking starts, the agent is switched on again and
    /// sit() takes over.
    /// </summary>
    public virtual IEnumerator hatch()
    {
        caterpillarAnimation.Play("Hatch");
        iTween.MoveTo(gameObject, Vector3.zero, 0.66f);
        iTween.ScaleTo(gameObject, Vector3.one, 0.66f);

        yield return new WaitForSeconds(1.10f);

        caterpillarAnimation.CrossFade("ArchIdle", 0.5f);

        yield return new WaitForSeconds(0.45f);

        caterpillarAnimation.CrossFade("Sit", 0.8f);

        yield return new WaitForSeconds(0.4f);

        StartCoroutine(occasionalBlink());

        navMeshAgent.enabled = true;

        StartCoroutine(sit());
    }

    /// <summary>
    /// Ignored in DND and Eating. Bumping ladyBugBumpID cancels whatever waits on that counter. On
    /// a vine the touch drags the swing; otherwise LiftGenerator drives the lift with this touch.
    /// </summary>
    public virtual void OnFingerDown(ArgumentTouch argumentTouch)
    {
        if (currentActivity == "DND") return;
        if (currentActivity == "Eating") return;

        ladyBugBumpID++;

        if (currentActivity == "HangingOnVine")
            StartCoroutine(dragSwing(argumentTouch));
        else
            StartCoroutine(new LiftGenerator(argumentTouch, this).GetEnumerator());
    }

    /// <summary>
    /// Single-argument entry point: no cursor, and the camera follows the walk.
    /// </summary>
    public virtual void tappedOnFloor(Vector3 tapWorldPosition)
    {
        StartCoroutine(tappedOnFloor(tapWorldPosition, false, true));
    }

    /// <summary>
    /// Drops taps in activities that pin the caterpillar in place, and forwards taps to the carrier
    /// while skating or floating on the leaf. Otherwise it starts a walk and waits for it. Only the
    /// newest call, identified by tappedOnFloorID, gets to pick the next activity on arrival.
    /// </summary>
    public virtual IEnumerator tappedOnFloor(Vector3 tapWorldPosition, bool displayCursor, bool cameraFollow)
    {
        if (currentActivity == "Sleeping") yield break;
        if (currentActivity == "Eating") yield break;
        if (currentActivity == "DND") yield break;
        if (currentActivity == "HangingOnVine") yield break;
        if (currentActivity == "SittingOnChair") yield break;
        if (currentActivity == "FloatingOnBaloons") yield break;

        if (displayCursor)
        {
            Vector3 cursorPosition = tapWorldPosition;
            cursorPosition.y = 0;

            // The cursor animation restarts only when the spot changes, so tapping the same point
            // twice does not replay it.
            if (cursorPosition != cursor.transform.position)
            {
                cursor.transform.position = cursorPosition;
                cursorAnimation["CursorAnim"].time = 0;
                cursorAnimation.Play();
            }
        }

        // While skating or floating, the tap becomes a destination for the carrier and the
        // caterpillar itself does not walk.
        if (currentActivity == "IceSkating")
        {
            StartCoroutine(((SkateAgent)FindObjectOfType(typeof(SkateAgent))).skateToPoint(tapWorldPosition));
            yield break;
        }

        if (currentActivity == "FloatingOnLeaf")
        {
            leafBoat.SendMessage("floatToPoint", tapWorldPosition);
            yield break;
        }

        // With the agent off outside the bed there is no floor walk to start, so the tap is
        // dropped. In bed, walkToPoint climbs off first.
        if (!navMeshAgent.enabled && !isInBed) yield break;

        // activityChange bumps tappedOnFloorID, ending the wait loop of any earlier call. The copy
        // taken below therefore belongs to this call.
        if (!isInBed) activityChange("NavigatingOnFloor");

        walkToPoint(tapWorldPosition);

        if (cameraFollow)
        {
            print("Sending followCaterpillar msg from here!!!!");
            Camera.main.SendMessage("followCaterpillar");
        }

        int currentTappedOnFloorID = tappedOnFloorID;
        while (!walkToDestinationReached && currentTappedOnFloorID == tappedOnFloorID) yield return null;
        if (currentTappedOnFloorID != tappedOnFloorID) yield break; //so that only the latest call leads to checkForNextActivity

        // The loop also leaves on arrival; only then is the next activity chosen and camera
        // following stopped.
        if (walkToDestinationReached)
        {
            checkForNextActivity();
            Camera.main.SendMessage("stopFollowingCaterpillar");
        }
    }


    /// <summary>
    /// The only writer of currentActivity. It applies every side effect tied to an activity and
    /// cancels running coroutines through the ID counters. The radius restore has to run before the
    /// assignment because it compares against the old activity. For example, going from
    /// HangingOnVine to Sitting restores the radius, while HangingOnVine to HangingOnVine leaves it
    /// alone.
    /// </summary>
    public virtual void activityChange(string name)
    {
        if (currentActivity == "HangingOnVine" && name != "HangingOnVine")
        {
            SphereCollider collider = (SphereCollider)GetComponent(typeof(SphereCollider));
            collider.radius = initColliderRadius;
        }

        currentActivity = name;

        StartCoroutine(measureActivityTime(name));    //debug

        // Any activity other than Sleeping or LayingInBed ends existing sleep particles.
        if (name != "Sleeping" && name != "LayingInBed")
            if (sleepParticles != null) sleepParticles.SendMessage("die");

        // The collider is off only in DND, used here during bed climbs, and in Sleeping. Every
        // other activity turns it back on, which regularLift works against while the caterpillar
        // is held.
        if (name == "DND" || name == "Sleeping")
            caterpillarCollider.enabled = false;
        else caterpillarCollider.enabled = true;

        // The closed-eye mesh shows exactly in the two sleep-related activities.
        if (name == "Sleeping" || name == "LayingInBed")
            closedEyeMeshRenderer.enabled = true;
        else closedEyeMeshRenderer.enabled = false;

        if (name == "LayingInBed")
            GameObject.FindGameObjectWithTag("GameData").SendMessage("checkForLeafHint");

        // walkOrRunID is not bumped here, but walkOrRun also stops when walkToPointID moves.
        tappedOnFloorID++;
        walkToPointID++;
        smoothTurnID++;
        sitID++;
        lookID++;
        eatID++;
        chaseBallID++;
        chaseBubblesID++;
    }



    /// <summary>
    /// Chooses what to do once a walk or lift has ended. Food comes first, then dancing near full
    /// music, then sitting. Activities with their own flow, and lying in bed, return at once.
    /// </summary>
    public virtual void checkForNextActivity()
    {
        if (currentActivity == "Eating") return;
        if (currentActivity == "Sleeping") return;
        if (currentActivity == "DND") return;
        if (currentActivity == "LayingInBed") return;
        if (currentActivity == "HangingOnVine") return;
        if (currentActivity == "SittingOnChair") return;
        if (currentActivity == "FloatingOnLeaf") return;
        if (currentActivity == "IceSkating") return;
        if (currentActivity == "Lift") return;
        if (currentActivity == "FloatingOnBaloons") return;
        if (isInBed) return;

        navMeshAgent.enabled = true; //on the floor again: a finished walk leaves the agent off, and food is only found with it on

        // The cheap tag lookup skips the path checks when no food exists. getNearestObjectWithTag
        // can still return null when no food has a complete path, and then the choice falls
        // through to dancing or sitting.
        if (GameObject.FindWithTag("Food") != null)
        {
            GameObject nearestFood = getNearestObjectWithTag("Food", true);

            if (nearestFood != null)
            {
                StartCoroutine(eatFood(nearestFood));
                print("foundFood, eating");     //debug
                return;
            }
        }

        // Only the x distance counts. For example, with the caterpillar at x = 5 and the music
        // area at x = -7, the distance is 12, which is under 13, so it dances.
        if (MusicArea.fullMusicPlaying)
            if (Mathf.Abs(transform.position.x - MusicArea.position.x) < 13)
            {
                StartCoroutine(dance());
                return;
            }

        //do next play activity
        if (String.IsNullOrEmpty(nextActivityName))
            StartCoroutine(sit());

    }


    /// <summary>
    /// Mirrors sit() step by step, but sets the activity to Eating, which blocks taps, finger-downs
    /// and checkForNextActivity. It turns toward the camera with the same 30 degree offset, then
    /// starts lookAround and reports caterpillarSat to GameData.
    /// </summary>
    public virtual IEnumerator eat(GameObject nearestFood)
    {
        activityChange("Eating");

        sitID++;

        // Copying sitID lets a later sit() or eat() stop this turn partway through.
        int internalID = sitID;

        caterpillarAnimation.CrossFade("Sit", 0.2f);

        float startValue = transform.localEulerAngles.y;

        transform.LookAt(Camera.main.transform);
        float targetValue = transform.localEulerAngles.y;
        transform.localEulerAngles = new Vector3(0, startValue, 0);

        // Worked example: a start yaw of 0 and a camera yaw of 100 give a change of 100, which
        // becomes 70. A camera yaw of -20 gives -20 + 30 = 10. Mathf.Sign(0) is 1, so facing the
        // camera exactly ends at -30.
        float changeInValue = Mathf.DeltaAngle(startValue, targetValue);

        changeInValue -= Mathf.Sign(changeInValue) * 30f; //look a bit to the left or right, don't eat the egg floating in front of you

        // Starting at deltaTime makes the first frame already turn. Tween.Linear receives elapsed
        // time, start, change and the 0.2 s duration each frame, which is about 12 frames at 60
        // fps.
        float time = Time.deltaTime;
        float duration = 0.2f;

        while (time < duration && internalID == sitID)
        {
            Vector3 lookingAtCam = transform.localEulerAngles;
            lookingAtCam.y = Tween.Linear(time, startValue, changeInValue, duration);
            transform.localEulerAngles = lookingAtCam;
            time = time + Time.deltaTime;
            yield return null;
        }

        StartCoroutine(lookAround());

        GameObject.FindGameObjectWithTag("GameData").SendMessage("caterpillarSat");
    }



    /// <summary>
    /// The default resting state, reached from hatching, lifts, finished walks, the leaf put-off
    /// and checkForNextActivity. It sets Sitting, eases the body to 30 degrees off the camera over
    /// 0.2 s, then hands the head to lookAround.
    /// </summary>
    public virtual IEnumerator sit()
    {
        activityChange("Sitting");

        sitID++;
        // activityChange has already bumped sitID; this copy marks the current sit for the turn
        // loop.
        int internalID = sitID;

        caterpillarAnimation.CrossFade("Sit", 0.2f);

        float startValue = transform.localEulerAngles.y;

        transform.LookAt(Camera.main.transform);
        float targetValue = transform.localEulerAngles.y;
        transform.localEulerAngles = new Vector3(0, startValue, 0);

        float changeInValue = Mathf.DeltaAngle(startValue, targetValue);

        changeInValue -= Mathf.Sign(changeInValue) * 30f; //look a bit to the left or right, don't eat the egg floating in front of you

        float time = Time.deltaTime;
        float duration = 0.2f;

        while (time < duration && internalID == sitID)
        {
            Vector3 lookingAtCam = transform.localEulerAngles;
            lookingAtCam.y = Tween.Linear(time, startValue, changeInValue, duration);
            transform.localEulerAngles = lookingAtCam;
            time = time + Time.deltaTime;
            yield return null;
        }

        StartCoroutine(lookAround());

        GameObject.FindGameObjectWithTag("GameData").SendMessage("caterpillarSat");
    }


    /// <summary>
    /// runToPoint below takes the same path; only the pace given to walkOrRun differs.
    /// </summary>
    public virtual void walkToPoint(Vector3 target)
    {
        StartCoroutine(walkToPoint(target, "Walk"));
    }

    public virtual void runToPoint(Vector3 target)
    {
        StartCoroutine(walkToPoint(target, "Run"));
    }

    /// <summary>
    /// Runs a walk in phases. First it turns, backing up when the turn is sharp. It then hands the
    /// target to the caterpillar's agent, or to the skate or leaf carrier, and in bed slides along
    /// fixed lines instead. It polls until arrival, and the walk that is still current on arrival
    /// settles, sits or snaps. Every pause re-checks walkToPointID, so a newer walk or any
    /// activityChange ends this one.
    /// </summary>
    public virtual IEnumerator walkToPoint(Vector3 target, String walkOrRun)
    {
        if (isInBed) //climb off the bed first, it walks on from there (as moveToPoint does)
        {
            StartCoroutine(climbOffBedThentapOnFloor(target));
            yield break;
        }

        // The flags reset here and the fresh ID below makes older walks stop at their next ID
        // check.
        walkToDestinationReached = false;
        isSnappedToPoint = false;
        walkToPointID++;
        int internalID = walkToPointID;

        //turn before walking a bit for nicer look
        target.y = transform.position.y;
        // The target yaw is measured with LookAt and the old rotation put back, keeping the x tilt
        // and zeroing roll, so only smoothTurn actually rotates the body.
        float originalYRotation = transform.localEulerAngles.y;
        transform.LookAt(target);
        float targetAngle = transform.localEulerAngles.y;

        float originalXRotation = transform.localEulerAngles.x;
        transform.localEulerAngles = new Vector3(originalXRotation, originalYRotation, 0);

        float sign = Mathf.Sign(Mathf.DeltaAngle(transform.localEulerAngles.y, targetAngle)); //positive means turning right
        float turnAngle = Mathf.Clamp(Mathf.Abs(Mathf.DeltaAngle(transform.localEulerAngles.y, targetAngle)), 0, 180); //no looping

        // Backs up on a floor walk that needs a turn of more than 60 degrees, or whenever the
        // agent is off outside a bed navigation. For example, facing 0 with the target at 150
        // gives turnAngle 150 and sign +1, so "WalkRight" plays.
        if ((turnAngle > 60 && currentActivity == "NavigatingOnFloor") || (!navMeshAgent.enabled && currentActivity != "NavigatingToBed")) //back up if needed
        {
            StartCoroutine(this.walkOrRun(walkOrRun));
            if (sign > 0)
            {
                caterpillarAnimation.CrossFade("WalkRight", 0.12f);
            }
            else
            {
                caterpillarAnimation.CrossFade("WalkLeft", 0.12f);
            }

            // Read before the wait: this is the body's current pitch, which sets the Walk pose
            // below.
            float typicalXRotation = transform.eulerAngles.x; //what would the x rotation be if we were just going forward

            yield return new WaitForSeconds(0.3f);

            // After the 0.3 s back-up the start rotation is restored. extraAngle is therefore
            // measured from the same yaw as turnAngle.
            transform.localEulerAngles = new Vector3(originalXRotation, originalYRotation, 0);

            float extraAngle = Mathf.Clamp(Mathf.Abs(Mathf.DeltaAngle(transform.localEulerAngles.y, targetAngle)), 0, 180);

            // This poses the two turn clips from the angle still to turn. At 30 degrees or more
            // the turn-side clip sits at its end (1) and the other at its start (0). At 15 degrees
            // both sit at 0.5.
            if (sign > 0)
            {
                caterpillarAnimation["WalkLeft"].normalizedTime = Mathf.InverseLerp(30, 0, extraAngle);
                caterpillarAnimation["WalkRight"].normalizedTime = Mathf.InverseLerp(0, 30, extraAngle);
            }
            else
            {
                caterpillarAnimation["WalkRight"].normalizedTime = Mathf.InverseLerp(30, 0, extraAngle);
                caterpillarAnimation["WalkLeft"].normalizedTime = Mathf.InverseLerp(0, 30, extraAngle);
            }

            // Euler x lies in 0..360, so 350 is read as 10 degrees the other way. Both 10 and 350
            // become 10 / 30 = 0.333.
            if (typicalXRotation <= 180) typicalXRotation = typicalXRotation / 30; //weight is either 0 or 30, anything more is more dramatic movement
            else typicalXRotation = (360 - typicalXRotation) / 30;

            // The Walk pose is 1 for a level body and falls to 0 once the scaled pitch reaches
            // 1/9, which is 3.33 degrees. For example, 1.5 degrees gives 0.05, and
            // InverseLerp(1/9, 0, 0.05) is about 0.55.
            caterpillarAnimation["Walk"].normalizedTime = Mathf.Lerp(0f, 1f, Mathf.InverseLerp(1 / 9f, 0, typicalXRotation));
        }



        // turnAngle is clamped to 180, so the body never turns more than half a circle. The speed
        // cap of 0.675 gives smoothTurn a smoothing time of 0.3 / 0.3375, about 0.89 s.
        StartCoroutine(smoothTurn(transform.localEulerAngles.y + sign * turnAngle, Mathf.Min(walkSpeed, 0.675f))); //turn to object
        yield return new WaitForSeconds(0.3f);
        if (internalID != walkToPointID) yield break; //stop if a new command was executed;

        // If isInBed is true at this point, only the pacing coroutine starts and no agent receives
        // the target.
        if (isInBed)  //navigating to bed
        {
            StartCoroutine(this.walkOrRun(walkOrRun));
        }
        else
        {
            // The caterpillar rides the carrier, so the carrier's agent gets the destination, but
            // only if the target lies within 0.1 of the NavMesh in area mask 1. The caterpillar's
            // own agent is switched off so it does not fight the carrier.
            if (currentActivity == "IceSkating")
            {
                skateAgent = GameObject.FindGameObjectWithTag("LeafBoat");
                UnityEngine.AI.NavMeshAgent agentC = (UnityEngine.AI.NavMeshAgent)skateAgent.GetComponent(typeof(UnityEngine.AI.NavMeshAgent));
                agentC.enabled = true;
                UnityEngine.AI.NavMeshHit hit;
                if (UnityEngine.AI.NavMesh.SamplePosition(target, out hit, 0.1f, 1))
                    agentC.SetDestination(target);
                navMeshAgent.enabled = false;
            }
            else if (currentActivity == "FloatingOnLeaf")
            {
                leafBoat = GameObject.FindGameObjectWithTag("LeafBoat");
                UnityEngine.AI.NavMeshAgent agentC = (UnityEngine.AI.NavMeshAgent)leafBoat.GetComponent(typeof(UnityEngine.AI.NavMeshAgent));
                agentC.SetDestination(target);
                navMeshAgent.enabled = false;
            }
            else
            {
                // The agent has to be enabled before its destination can be set.
                navMeshAgent.enabled = true;
                navMeshAgent.destination = target;
            }
        }

        // On the floor, one frame passes before the arrival polling starts.
        if (!isInBed)
        {
            yield return null;
        }
        else
        {
            // In bed the body is moved directly, with the agent off. distance is the target's
            // length from the world origin when no "Respawn" drop-off points exist, and 0.15
            // otherwise. For example, with no drop-offs and a target of (3, 0, 4), distance is 5
            // and the slide lasts 2.5 s; with drop-offs it lasts 0.075 s.
            navMeshAgent.enabled = false;
            Vector3 startValue = transform.position;

            float distance = 0;
            if (findClosestShoreDropOffPos(target) == Vector3.zero) distance = Mathf.Sqrt(target.sqrMagnitude);
            else distance = 0.15f;
            float time = 0;
            float duration = 0.5f * distance;

            while (time < duration && internalID == walkToPointID)
            {
                transform.position = Tween.Linear(time, startValue, target - startValue, duration);
                time = time + Time.deltaTime;
                yield return null;
            }

            // If the slide was not cancelled, the walk is marked for snapping and the body slides
            // for one more second to a fixed point.
            if (internalID == walkToPointID)
            {
                isSnappedToPoint = true;

                StartCoroutine(this.walkOrRun("Walk"));

                time = 0;
                startValue = transform.position;
                duration = 1;

                while (time < duration && internalID == walkToPointID)
                {
                    transform.position = Tween.Linear(time, startValue, new Vector3(-3.18f, 0, 1.35f) - startValue, duration);
                    time = time + Time.deltaTime;
                    yield return null;
                }
            }
        }


        //either the destination was reached by comparison of target location and current position or the navmeshagent came close enough
        while (!walkToDestinationReached && (new Vector3(transform.position.x, 0, transform.position.z) - new Vector3(target.x, 0, target.z)).magnitude >= endWalkZone && internalID == walkToPointID && !isInBed)
        {
            // Arrival is whichever comes first: the XZ distance under endWalkZone, the agent's
            // remainingDistance under endWalkZone, the flag set elsewhere, a newer walk, or being
            // in bed.
            if (navMeshAgent.enabled)
                if (navMeshAgent.remainingDistance <= endWalkZone) break;

            yield return null;
        }

        // Only the walk that is still current settles; a cancelled one just ends.
        if (internalID == walkToPointID)
        {
            // Setting the flag releases tappedOnFloor, bedTapped and the walkOrRun pacing loop.
            walkToDestinationReached = true;

            if (isSnappedToPoint)
            {
                snap();
            }
            else
            {
                caterpillarAnimation.CrossFade("SitDown", 0.5f);
            }

            // The skate agent's caterpillar agent is switched off, the leaf boat is told the
            // caterpillar arrived, and a normal floor walk also turns its agent off.
            if (currentActivity == "IceSkating")
            {
                navMeshAgent.enabled = false;
            }
            else if (currentActivity == "FloatingOnLeaf")
            {
                leafBoat.SendMessage("caterpillarArrived");
            }
            else if (!isInBed)
            {
                navMeshAgent.enabled = false;
            }

            if (currentActivity == "NavigatingPath1") activityChange("FinishedNavigatingPath1");

            //if we're not already doing the finish navigation animation
            if (currentActivity != "NavigatingToBed" && currentActivity != "WalkingToFood" && currentActivity != "FloatingOnLeaf" && currentActivity != "FinishedNavigatingPath1" && currentActivity != "NavigatingToBoat" && currentActivity != "NavigatingToSkate")
            {
                print("currenActivity here: " + currentActivity);
                // Flattening to y = 0 and re-enabling the agent happen only when the caterpillar
                // stands within 0.05 of the NavMesh in area mask 1.
                UnityEngine.AI.NavMeshHit hit;
                if (UnityEngine.AI.NavMesh.SamplePosition(transform.position, out hit, 0.05f, 1))
                {
                    transform.position = new Vector3(transform.position.x, 0, transform.position.z); //this messes up snapping and stuff we sometimes do
                    navMeshAgent.enabled = true; //back on the navmesh floor: the next tap walks it again
                    if (currentActivity != "Snail" && currentActivity != "NavigatingToBaloonStall" && currentActivity != "CheckingOnLadyBug" && currentActivity != "ChasingBubbles" && currentActivity != "NavigatingOnFloor") //the routine that walked here goes on
                        StartCoroutine(sit());
                }
                else
                {
                    print("Not sitting because not on navmesh!!!!");
                }
            }



            // When the camera's look-at point is within 3 units (9 squared), the caterpillar turns
            // to face the camera.
            if (cameraTargetTransform != null)
                if ((cameraTargetTransform.position - transform.position).sqrMagnitude < 9)
                    StartCoroutine(turnTo(Camera.main.transform));
        }

        yield return null;
    }

    //paces the current walk: walking and running share the "Walk" clip, a run plays it faster (as moveToPoint does)
    //and the navMeshAgent moves at that same speed; the clip takes over once the caterpillar actually moves
    public virtual IEnumerator walkOrRun(string walkOrRun)
    {
        // A fresh walkOrRunID ends any older pacing loop, and the copied walkToPointID ties this
        // loop to the walk that started it.
        walkOrRunID++;
        int internalID = walkOrRunID;
        int currentWalkToPointID = walkToPointID;

        // For example, "Run" with runSpeed 4 plays the Walk clip at 4 times its speed and moves
        // the agent at 4 units per second.
        float speed = walkSpeed;
        if (walkOrRun == "Run") speed = runSpeed;
        caterpillarAnimation["Walk"].speed = speed;
        navMeshAgent.speed = speed;

        // This records whether a back-up clip was already playing when pacing started, so the
        // extra wait is not added twice.
        bool wasBackingUp = caterpillarAnimation["WalkLeft"].enabled || caterpillarAnimation["WalkRight"].enabled;
        yield return null;
        //walkToPoint backs up right after starting this (WalkLeft/WalkRight for 0.3 seconds), let that play out first
        if (!wasBackingUp && (caterpillarAnimation["WalkLeft"].enabled || caterpillarAnimation["WalkRight"].enabled))
            yield return new WaitForSeconds(0.3f);

        Vector3 lastPosition = transform.position;
        bool walking = false;
        // Ends when a newer pacing loop or a newer walk starts, or when this walk arrives.
        while (internalID == walkOrRunID && currentWalkToPointID == walkToPointID && !walkToDestinationReached)
        {
            // The Walk clip fades in only once, on the first frame the body has actually moved.
            if (!walking && transform.position != lastPosition)
            {
                caterpillarAnimation.CrossFade("Walk", 0.2f);
                walking = true;
            }
            lastPosition = transform.position;
            yield return null;
        }

        //walk is over: back to walking pace, unless another walkOrRun has taken over
        if (internalID == walkOrRunID)
        {
            caterpillarAnimation["Walk"].speed = walkSpeed;
            navMeshAgent.speed = walkSpeed;
        }
    }

    //settle on the snap point (see addSnapTransform) the walk ended at, the way dropping the caterpillar onto one does
    public virtual void snap()
    {
        // A linear scan keeps the first of any equally near points. An empty array leaves the
        // index at -1.
        int nearestIndex = -1;
        float smallestDist = Mathf.Infinity;
        for (int i = 0; i < snapTransforms.Length; i++)
        {
            float dist = (transform.position - snapTransforms[i].position).sqrMagnitude;
            if (dist < smallestDist)
            {
                nearestIndex = i;
                smallestDist = dist;
            }
        }

        //a walk ends within endWalkZone of its target; no snap point there, so just sit down
        if (nearestIndex < 0 || smallestDist > endWalkZone * endWalkZone)
        {
            caterpillarAnimation.CrossFade("SitDown", 0.5f);
            return;
        }

        // The caterpillar takes both the position and the full rotation of the snap point, plays
        // that point's paired animation, and tells the point it was snapped on.
        transform.position = snapTransforms[nearestIndex].position;
        transform.eulerAngles = snapTransforms[nearestIndex].eulerAngles;
        caterpillarAnimation.CrossFade(snapAnimationNames[nearestIndex], 0.5f);
        snapTransforms[nearestIndex].SendMessage("caterpillarSnappedOn");
    }

    //the point the camera looks at (CameraScript.lookAtTarget)
    Transform cameraTargetTransform
    {
        get
        {
            // Null when the main camera has no CameraScript, and walkToPoint then skips its
            // face-the-camera turn.
            CameraScript cameraScript = Camera.main.GetComponent<CameraScript>();
            if (cameraScript == null) return null;
            return cameraScript.lookAtTarget;
        }
    }


    /// <summary>
    /// level is 2 unless GameData.PlayerName matches one literal, in which case it is 5. At level 2
    /// the activity simply becomes Lift. At level 5 the Lift pose holds until the touch ends, then
    /// the caterpillar gets up and sits, and the next activity is chosen.
    /// </summary>
    public virtual IEnumerator regularLift(ArgumentTouch argumentTouch)
    {
        int level = 2;
        GameData gameData = (GameData)GameObject.FindGameObjectWithTag("GameData").GetComponent(typeof(GameData));
        if (gameData.PlayerName == "Morgan") level = 5;

        print("Dragging caterpillar with level " + level);

        // A second lift while one is running is ignored.
        if (currentActivity == "Lift") yield break;

        if (level <= 2)
        {
            activityChange("Lift");
            yield break;
        }

        transform.localEulerAngles = new Vector3(0, transform.localEulerAngles.y, 0);
        caterpillarAnimation.CrossFade("Lift", 0.25f);

        yield return new WaitForSeconds(0.25f);

        // The collider is switched off again every 0.1 s while held, because any activityChange
        // during the drag other than DND or Sleeping turns it back on.
        while (argumentTouch.touching && level >= 2)
        {
            yield return new WaitForSeconds(0.1f);
            caterpillarCollider.enabled = false;
        }
        // A drop that ended in DND or Sleeping leaves those flows in charge.
        if (currentActivity == "DND") yield break;
        if (currentActivity == "Sleeping") yield break;


        //level: how quickly response to dragging is in terms of leaving animation
        //always fly to bed if in dnd without the hint

        //getting up!
        if (level >= 5)
        {
            if (currentActivity == "DND")
            {
                activityChange("Lift"); //prevent tell-off on being dragged into bed when DND
                yield break;
            }

            //play a get up anim
            caterpillarAnimation.CrossFade("GetUpFromLift");
            yield return new WaitForSeconds(0.66f);
            StartCoroutine(sit());
        }
        else if (level >= 4)
        {
            //play a get up anim
            caterpillarAnimation.CrossFade("GetUpFromLift", 0.37f); //to match length of Sit anim
            yield return new WaitForSeconds(0.37f);

            if (currentActivity == "DND")
            {
                activityChange("Lift"); //prevent tell-off on being dragged into bed when DND
                yield break;
            }

            StartCoroutine(sit());
        }
        else if (level >= 2)
        {
            if (currentActivity == "DND")
            {
                activityChange("Lift"); //prevent tell-off on being dragged into bed when DND
                yield break;
            }

            StartCoroutine(sit());
        }
        else
        {
            activityChange("Lift");
        }

        yield return null;    //necessary since LayingInBed is only called after
        yield return null;

        // Runs after sit() has started and can replace it with food or dancing, or start another
        // sit.
        checkForNextActivity();
    }

    /// <summary>
    /// Returns the position of the "Respawn"-tagged object nearest to fromPos by squared distance.
    /// It returns Vector3.zero when none exist, and walkToPoint reads that value as "no drop-off
    /// points".
    /// </summary>
    public virtual Vector3 findClosestShoreDropOffPos(Vector3 fromPos)
    {
        GameObject[] dropOffPoints = GameObject.FindGameObjectsWithTag("Respawn");
        GameObject nearestGo = null;
        float shortestDistance = Mathf.Infinity;
        Vector3 nearestPos = Vector3.zero;
        foreach (GameObject go in dropOffPoints)
        {
            float distance = (fromPos - go.transform.position).sqrMagnitude;

            if (distance < shortestDistance)
            {
                shortestDistance = distance;
                nearestGo = go;
            }
        }

        if (nearestGo != null) nearestPos = nearestGo.transform.position;
        return nearestPos;
    }

    /// <summary>
    /// Walks to the nearest boarding point, climbs 1.5 s to the sleeping spot under DND, then
    /// either lies down or gets put off again. Each stage checks currentActivity, so a tap that
    /// changes the activity aborts the sequence.
    /// </summary>
    public virtual IEnumerator bedTapped(TreeTrunkBed bedScript)
    {
        if (currentActivity == "NavigatingToBed") yield break;

        if (currentActivity == "Sleeping") yield break;
        if (currentActivity == "Eating") yield break;
        if (currentActivity == "DND") yield break;
        if (currentActivity == "HangingOnVine") yield break;
        if (currentActivity == "SittingOnChair") yield break;
        if (currentActivity == "FloatingOnLeaf") yield break;
        if (currentActivity == "IceSkating") yield break;
        if (currentActivity == "FloatingOnBaloons") yield break;

        activityChange("NavigatingToBed");

        Vector3 boardingPosition = new Vector3();
        float smallestDist = Mathf.Infinity;
        // The boarding point is the one nearest the caterpillar's current position.
        foreach (Transform element in bedScript.caterpillarBoardingTransforms)
        {
            float dist = (transform.position - element.position).sqrMagnitude;

            if (dist < smallestDist)
            {
                boardingPosition = element.position;
                smallestDist = dist;
            }
        }

        Camera.main.SendMessage("setCameraFollowUltimateTarget", boardingPosition);

        Vector3 sleepPosition = bedScript.caterpillarSleepingTransform.position;

        //need to know very few information, since the boardingPosition is already on the NavMesh and the tree is a NavMeshObstacle
        walkToPoint(boardingPosition);
        Camera.main.SendMessage("followCaterpillar");

        // Polls every 0.1 s and gives up as soon as another activity takes over, for example after
        // a new floor tap.
        while (!walkToDestinationReached && currentActivity == "NavigatingToBed")
            yield return new WaitForSeconds(0.1f);

        if (currentActivity != "NavigatingToBed") yield break;

        Camera.main.SendMessage("stopFollowingCaterpillar");

        //find target y rotation for climb
        Vector3 bucketEulerAngles = transform.localEulerAngles;
        float targetYRotation = 0;
        // LookAt measures the yaw toward the sleeping spot and the saved angles are then restored;
        // smoothTurn performs the actual rotation.
        transform.LookAt(sleepPosition);
        targetYRotation = transform.localEulerAngles.y;
        transform.localEulerAngles = bucketEulerAngles;

        // The climb leaves the NavMesh, so the agent has to be off while the position is set
        // directly.
        navMeshAgent.enabled = false;

        Vector3 startValue = boardingPosition;
        Vector3 changeInValue = sleepPosition - startValue;

        float time = Time.deltaTime;
        float duration = 1.5f;

        // DND blocks taps and finger-downs and turns the collider off. Any other activityChange
        // ends the climb loop below.
        activityChange("DND");

        StartCoroutine(smoothTurn(targetYRotation, runSpeed));
        caterpillarAnimation.CrossFade("ClimbToBed", 0.2f);

        headTransform.localEulerAngles = Vector3.zero;

        while (time < duration && currentActivity == "DND")
        {
            transform.position = Tween.Linear(time, startValue, changeInValue, duration);
            time = time + Time.deltaTime;
            yield return null;
        }

        // Only an uninterrupted climb settles. It disables the bed collider, turns to the sleeping
        // yaw, levels the pitch, and fades to Sit 0.4 s later. Only then is isInBed set.
        if (currentActivity == "DND")
        {
            bedScript.enableCollider(false);

            caterpillarAnimation.CrossFade("Walk", 0.2f);
            StartCoroutine(smoothTurn(bedScript.caterpillarSleepingTransform.eulerAngles.y, runSpeed));

            yield return new WaitForSeconds(0.2f);

            Vector3 euler = transform.localEulerAngles;
            euler.x = 0;
            transform.localEulerAngles = euler;

            caterpillarAnimation.CrossFade("Sit", 0.5f);

            yield return new WaitForSeconds(0.2f);

            isInBed = true;

            // If the game says the caterpillar is ready, it sleeps; otherwise it is put off the
            // bed and GameData wobbles the progress bar.
            if (GameData.caterpillarIsReadyToSleep)
            {
                caterpillarAnimation.CrossFade("Sleep", 1.1f);

                activityChange("LayingInBed");

                headTransform.localEulerAngles = Vector3.zero;
            }
            else
            {
                StartCoroutine(leafPutOffSleepingCaterpillar());
                GameObject.FindGameObjectWithTag("GameData").SendMessage("wobbleProgressBar");
                yield break;
            }
        }

        // This wait matches the 1.1 s Sleep crossfade. The particles and sleep music start only if
        // nothing has changed the activity in the meantime.
        yield return new WaitForSeconds(1.1f);

        if (currentActivity == "LayingInBed")
        {
            isSnappedToPoint = true; //prevent further movements, because we're in NavigatingPath now
            sleepParticles = Instantiate(sleepParticlesPrefab, headTransform.position + new Vector3(0f, 0.85f, 0f), Quaternion.identity);
            Camera.main.SendMessage("playSleepMusic", 3f);
        }
    }

    /// <summary>
    /// Shortcut for a caterpillar dropped straight onto the bed. It skips the walk and climb, and
    /// applies the same ready or not-ready outcome as bedTapped.
    /// </summary>
    public virtual IEnumerator caterpillarDraggedOnBed()
    {
        isInBed = true;

        activityChange("LayingInBed");
        headTransform.localEulerAngles = Vector3.zero;

        TreeTrunkBed bedScript = (TreeTrunkBed)GameObject.FindGameObjectWithTag("Bed").GetComponent(typeof(TreeTrunkBed));
        bedScript.enableCollider(false);

        if (GameData.caterpillarIsReadyToSleep)
        {
            Camera.main.SendMessage("playSleepMusic", 3f);
            // The particles appear after 0.5 s, and only if the caterpillar is still lying or
            // sleeping by then.
            yield return new WaitForSeconds(0.5f);

            if (currentActivity == "LayingInBed" || currentActivity == "Sleeping")
                sleepParticles = Instantiate(sleepParticlesPrefab, headTransform.position + new Vector3(0f, 0.85f, 0f), Quaternion.identity);
        }
        else
        {
            GameObject.FindGameObjectWithTag("GameData").SendMessage("wobbleProgressBar");
            StartCoroutine(leafPutOffSleepingCaterpillar());
        }
    }

    /// <summary>
    /// Climbs off the bed toward the nearest exit and then re-issues the floor tap. Every stage
    /// checks for DND, so any other activity cancels the climb.
    /// </summary>
    public virtual IEnumerator climbOffBedThentapOnFloor(Vector3 target)
    {
        if (sleepParticles != null) sleepParticles.SendMessage("die");

        Camera.main.SendMessage("playGenericMusic", 2f);

        // Captured before activityChange overwrites the activity, so the code knows whether to
        // play the sit-up first.
        bool layingInBed = false;
        if (currentActivity == "LayingInBed")
            layingInBed = true;

        activityChange("DND");

        TreeTrunkBed bedScript = (TreeTrunkBed)GameObject.FindGameObjectWithTag("Bed").GetComponent(typeof(TreeTrunkBed));
        Vector3 sleepPosition = bedScript.caterpillarSleepingTransform.position;

        Vector3 boardingPosition = new Vector3();
        float smallestDist = Mathf.Infinity;
        // The boarding point is chosen nearest the tap target, not the caterpillar, so it climbs
        // off on the side facing where it was sent.
        foreach (Transform element in bedScript.caterpillarBoardingTransforms)
        {
            float dist = (target - element.position).sqrMagnitude;

            if (dist < smallestDist)
            {
                boardingPosition = element.position;
                smallestDist = dist;
            }
        }


        // Lying down, it takes 0.8 s to sit up before it starts walking.
        if (layingInBed)
        {
            caterpillarAnimation.CrossFade("Sit", 1.1f);
            yield return new WaitForSeconds(0.8f);
            if (currentActivity != "DND") yield break;
        }

        caterpillarAnimation.CrossFade("Walk", 0.5f);

        //find target y rotation for climb
        Vector3 bucketEulerAngles = transform.localEulerAngles;
        float targetYRotation = 0;
        transform.LookAt(boardingPosition);
        targetYRotation = transform.localEulerAngles.y;
        transform.localEulerAngles = bucketEulerAngles;

        StartCoroutine(smoothTurn(targetYRotation, runSpeed));

        if (layingInBed)
        {
            yield return new WaitForSeconds(0.5f); //show "Walk" before changing to "ClimbOffBed" animation, for transitioning reasons when caterpillar before was in "Sit"
            if (currentActivity != "DND") yield break;
        }



        // The slide always starts from the sleeping spot, whatever position the body is in.
        Vector3 startValue = sleepPosition;
        Vector3 changeInValue = boardingPosition - sleepPosition;

        float time = Time.deltaTime;
        float duration = 1.5f;

        caterpillarAnimation.CrossFade("ClimbOffBed");

        while (time < duration && currentActivity == "DND")
        {
            transform.position = Tween.Linear(time, startValue, changeInValue, duration);
            time = time + Time.deltaTime;
            yield return null;
        }

        if (currentActivity == "DND")
        {
            // isInBed has to be false before tappedOnFloor runs; otherwise walkToPoint would send
            // the walk straight back into this coroutine.
            activityChange("NavigatingOnFloor");
            isSnappedToPoint = false;
            navMeshAgent.enabled = true;
            isInBed = false;

            tappedOnFloor(target);
        }

        // The bed collider comes back on even when the climb was cancelled.
        bedScript.enableCollider(true);
    }

    /// <summary>
    /// Switches to Sleeping: the collider goes off, the eyes close, and existing sleep particles
    /// stay.
    /// </summary>
    public virtual void leafPutOnSleepingCaterpillar()
    {
        activityChange("Sleeping");
    }

    /// <summary>
    /// Kills the particles, holds DND during the 0.7 s sit-up so taps are ignored, then sits and
    /// has GameData slide in both progress bars.
    /// </summary>
    public virtual IEnumerator leafPutOffSleepingCaterpillar()
    {
        if (sleepParticles != null) sleepParticles.SendMessage("die");

        activityChange("DND");

        caterpillarAnimation.CrossFade("Sit", 0.7f);
        yield return new WaitForSeconds(0.7f);
        StartCoroutine(sit());

        GameObject.FindGameObjectWithTag("GameData").SendMessage("slideInBothProgressBars");
    }


    /// <summary>
    /// Only runs while nothing of interest is set and the caterpillar is awake and free. It first
    /// looks at the camera for 2.5 to 4.5 s. After that it picks random points near the camera,
    /// from -10 to +10 in x and -10 to +5 in y, and looks at each for 0.5 to 4.5 s. This repeats
    /// until lookID changes or objectOfInterest is set.
    /// </summary>
    public virtual IEnumerator lookAround()
    {
        if (objectOfInterest != null) yield break;

        if (currentActivity == "DND") yield break;
        if (currentActivity == "Sleeping") yield break;
        if (currentActivity == "LayingInBed") yield break;
        if (currentActivity == "HangingOnVine") yield break;
        if (currentActivity == "FloatingOnBaloons") yield break;


        lookID++;
        int internalID = lookID;

        float time = 0;
        float duration = 1;

        duration = UnityEngine.Random.Range(2.5f, 4.5f);

        while (time < duration && lookID == internalID)
        {
            smoothLookAt(Camera.main.transform.position);
            time = time + Time.deltaTime;
            yield return null;
        }

        while (lookID == internalID && objectOfInterest == null)
        {
            duration = UnityEngine.Random.Range(0.5f, 4.5f);
            time = 0;

            //lookAt environment
            Vector3 newPosition = new Vector3();
            newPosition.x = Camera.main.transform.position.x + UnityEngine.Random.Range(-10f, 10f);
            newPosition.y = Camera.main.transform.position.y + UnityEngine.Random.Range(-10f, 5f);
            newPosition.z = Camera.main.transform.position.z;

            while (time < duration && lookID == internalID)
            {
                smoothLookAt(newPosition);
                time = time + Time.deltaTime;
                yield return null;
            }

            // An extra frame passes between two gaze targets.
            yield return null;
        }

    }


    /// <summary>
    /// Eases the world yaw toward the target until it is within 0.1 degree, or until a newer
    /// smoothTurn starts. The smoothing time is 0.3 / (0.5 * speed): speed 4 gives 0.15 s and speed
    /// 0.675 gives about 0.89 s.
    /// </summary>
    public virtual IEnumerator smoothTurn(float targetYRotation, float speed)
    {
        smoothTurnID++;
        int internalID = smoothTurnID;

        float duration = 0.3f / (0.5f * speed);

        float yVelocity = 0;
        while (smoothTurnID == internalID && Mathf.Abs(Mathf.DeltaAngle(transform.eulerAngles.y, targetYRotation)) > 0.1f)
        {
            float yEuler = Mathf.SmoothDampAngle(transform.eulerAngles.y, targetYRotation, ref yVelocity, duration);
            Vector3 euler = transform.eulerAngles;
            euler.y = yEuler;
            transform.eulerAngles = euler;
            yield return null;
        }
    }


    /// <summary>
    /// Appends the pair, falling back to "SnapToFloor" for a missing name. Adding the same
    /// transform twice creates two entries.
    /// </summary>
    public virtual void addSnapTransform(Transform t, string animName)
    {
        UnityScript.Lang.Array arrayOfTransforms = new UnityScript.Lang.Array();
        arrayOfTransforms = (UnityScript.Lang.Array)snapTransforms;
        arrayOfTransforms.Push(t);
        snapTransforms = (Transform[])arrayOfTransforms.ToBuiltin(typeof(Transform));

        if (string.IsNullOrEmpty(animName)) animName = "SnapToFloor";
        UnityScript.Lang.Array arrayOfAnimNames = new UnityScript.Lang.Array();
        arrayOfAnimNames = (UnityScript.Lang.Array)snapAnimationNames;
        arrayOfAnimNames.Push(animName);
        snapAnimationNames = (string[])arrayOfAnimNames.ToBuiltin(typeof(string));
    }

    /// <summary>
    /// Rebuilds both arrays without every entry equal to t, so pairs stay aligned and duplicates
    /// are removed together.
    /// </summary>
    public virtual void removeSnapTransform(Transform t)
    {
        UnityScript.Lang.Array newSnapTransformsArray = new UnityScript.Lang.Array();
        UnityScript.Lang.Array newSnapAnimationNamesArray = new UnityScript.Lang.Array();

        for (int i = 0; i < snapTransforms.Length; i++)
            if (snapTransforms[i] != t)
            {
                newSnapTransformsArray.Push(snapTransforms[i]);
                newSnapAnimationNamesArray.Push(snapAnimationNames[i]);
            }

        snapTransforms = (Transform[])newSnapTransformsArray.ToBuiltin(typeof(Transform));
        snapAnimationNames = (string[])newSnapAnimationNamesArray.ToBuiltin(typeof(string));
    }

    /// <summary>
    /// Both Transform overloads aim the head at the transform's current position.
    /// </summary>
    public virtual void lookAt(Transform targetTransform)
    {
        lookAt(targetTransform.position);
    }

    public virtual void smoothLookAt(Transform targetTransform)
    {
        smoothLookAt(targetTransform.position);
    }


    /// <summary>
    /// Turns the head instantly. LookAt measures the target angles and the previous angles are put
    /// back. The converted angles are then clamped to -35..30 degrees pitch and -50..50 degrees
    /// yaw, with roll zeroed.
    /// </summary>
    public virtual void lookAt(Vector3 targetPos)
    {
        if (headTransform == null) return;

        Vector3 initEulerAngles = headTransform.localEulerAngles;
        Vector3 targetEulerAngles = new Vector3();
        headTransform.LookAt(targetPos);
        targetEulerAngles = headTransform.localEulerAngles;
        headTransform.localEulerAngles = initEulerAngles;

        //compute initial angles from eulerAngles, otherwise strange when solution is 175 instead of -5 for example
        initEulerAngles = Geometry.EulerAnglesToHumanAngles(initEulerAngles);
        targetEulerAngles = Geometry.EulerAnglesToHumanAngles(targetEulerAngles);


        targetEulerAngles.x = Mathf.Clamp(targetEulerAngles.x, -35f, 30f);
        targetEulerAngles.y = Mathf.Clamp(targetEulerAngles.y, -50f, 50f);
        targetEulerAngles.z = 0;

        headTransform.localEulerAngles = targetEulerAngles;

    }

    /// <summary>
    /// Same clamped target as lookAt, but the head eases toward it with a 0.15 s SmoothDamp from
    /// its current converted angles. Pitch is held at 0 while navigating on the floor.
    /// </summary>
    public virtual void smoothLookAt(Vector3 targetPos)
    {
        if (headTransform == null) return;

        Vector3 initEulerAngles = headTransform.localEulerAngles;
        Vector3 targetEulerAngles = new Vector3();
        headTransform.LookAt(targetPos);
        targetEulerAngles = headTransform.localEulerAngles;
        headTransform.localEulerAngles = initEulerAngles;

        //compute initial angles from eulerAngles, otherwise strange when solution is 175 instead of -5 for example
        initEulerAngles = Geometry.EulerAnglesToHumanAngles(initEulerAngles);
        targetEulerAngles = Geometry.EulerAnglesToHumanAngles(targetEulerAngles);


        targetEulerAngles.x = Mathf.Clamp(targetEulerAngles.x, -35f, 30f);
        targetEulerAngles.y = Mathf.Clamp(targetEulerAngles.y, -50f, 50f);
        targetEulerAngles.z = 0;

        if (currentActivity == "NavigatingOnFloor") targetEulerAngles.x = 0;

        headTransform.localEulerAngles = Vector3.SmoothDamp(initEulerAngles, targetEulerAngles, ref smoothLookVelocity, 0.15f);
    }

    /// <summary>
    /// Returns the nearest object with the tag by straight-line squared distance, or null when none
    /// qualify. With hasToHaveValidPath set, an object counts only if the agent is enabled and has
    /// a complete path to a standing point 2 units behind the object along its yaw.
    /// </summary>
    public virtual GameObject getNearestObjectWithTag(String tagName, bool hasToHaveValidPath)
    {
        GameObject[] gameObjects = GameObject.FindGameObjectsWithTag(tagName);
        float shortestDistance;
        GameObject nearestGo = null;
        float shortestDistanceToNearestValidGo = Mathf.Infinity;

        foreach (GameObject go in gameObjects)
        {
            bool valid = true;

            if (hasToHaveValidPath)
            {
                valid = false;

                if (navMeshAgent.enabled)
                {
                    // For example, an object at the origin with yaw 0 gives a standing point of
                    // (0, 0, -2).
                    Vector3 standingPoint = go.transform.position + (Quaternion.AngleAxis(go.transform.eulerAngles.y, Vector3.up) * Vector3.back).normalized * 2;

                    //check whether object is accessible via mesh to begin with (this catches a few things already)
                    UnityEngine.AI.NavMeshPath path = new UnityEngine.AI.NavMeshPath();
                    navMeshAgent.CalculatePath(standingPoint, path);

                    Debug.DrawRay(standingPoint, Vector3.up, Color.red, 10);

                    if (path.status == UnityEngine.AI.NavMeshPathStatus.PathComplete) valid = true;

                    print(go.name + " - reachable: " + valid + "Path status: " + path.status);
                }
            }

            if (valid)
            {
                // Only valid objects are compared, by straight-line distance rather than path
                // length.
                shortestDistance = (transform.position - go.transform.position).sqrMagnitude;
                if (shortestDistance < shortestDistanceToNearestValidGo)
                {
                    nearestGo = go;
                    shortestDistanceToNearestValidGo = shortestDistance;
                }
            }
        }

        return nearestGo;
    }

}
