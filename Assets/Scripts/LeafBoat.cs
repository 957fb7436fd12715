/*
 * Moves a leaf boat on a NavMesh to ferry the caterpillar across water. Touch handlers either tell
 * the caterpillar the leaf was tapped or, once it is aboard, turn a tap on the floor into a trip
 * toward the nearest dock. floatToPoint steers the agent each frame and, on reaching a shore
 * target, calls boardOff to drop the caterpillar off. caterpillarJumpedOnLeaf starts a ride,
 * pushes the boat away from a nearby dock, and after two seconds calls the ducks and starts
 * saleCorrection. Counter fields stop older coroutines: each new call bumps its counter, and a
 * running loop ends once its saved copy no longer matches.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.AI;

[Serializable]
public class LeafBoat : MonoBehaviour
{
    /// <summary>
    /// Point on the boat exposed for other objects to use.
    /// </summary>
    public Transform snapPosition;
    public NavMeshAgent navMeshAgent;

    GameObject caterpillar;
    Transform cursorTransform;

    //float to point
    int floatToPointID;

    /// <summary>
    /// Same pattern for caterpillarJumpedOnLeaf, so only the latest jump runs its delayed step.
    /// </summary>
    int caterpillarJumpedOnLeafID;

    CaterpillarAI caterpillarScript;

    bool caterpillarOnLeaf;
    bool boardingOff;
    /// <summary>
    /// Starts true, so a shore tap before any trip goes straight to boardOff.
    /// </summary>
    bool boatReachedDestination = true;

    /// <summary>
    /// Infinity means the first frame can never count as crossing the swoosh threshold.
    /// </summary>
    float prevVelocity = float.PositiveInfinity;

    public Transform sale; //leaf boat 3d model name

    /// <summary>
    /// Last requested target, which saleCorrection aims the sail model toward.
    /// </summary>
    Vector3 floatToPointTarget;

    public AudioClip[] swooshInWaterSounds;

    GameObject[] ducks;

    public virtual void Start()
    {
        navMeshAgent = (NavMeshAgent)GetComponent(typeof(NavMeshAgent));
        caterpillar = GameObject.FindGameObjectWithTag("Caterpillar");
        cursorTransform = GameObject.Find("Cursor").transform;
        ducks = GameObject.FindGameObjectsWithTag("Duck");

        Vector3 closestDockPos = findClosestDock(gameObject.transform.position);
        print("Distance to closest dock: " + (gameObject.transform.position - closestDockPos).sqrMagnitude);
    }

    public virtual void OnFingerDown()
    {
        gameObject.SendMessage("punchSide");
        // Stays off until OnFingerUp, boardOff or caterpilarLiftOff turns it back on.
        gameObject.GetComponent<Collider>().enabled = false;
    }

    public virtual void OnFingerUpAsButton()
    {
        if(caterpillarOnLeaf == false) caterpillar.SendMessage("leafBoatTapped");
    }

    public virtual void OnFingerUp(ArgumentTouch argumentTouch)
    {
        if(caterpillarOnLeaf)
        {
            Ray touchRay = Camera.main.ScreenPointToRay(argumentTouch.touch.position);
            RaycastHit touchRayCollided = new RaycastHit();

            if(Physics.Raycast(touchRay, out touchRayCollided))
            {
                if(touchRayCollided.collider.gameObject.name == "Floor")
                {
                    Vector3 closestDockPos = findClosestDock(touchRayCollided.point);

                    // While a trip is still running, a new floatToPoint takes over; it recomputes
                    // boardingOff from its own target. A boat at rest boards off at once.
                    if(boatReachedDestination == false)
                    {
                        boardingOff = true;
                        StartCoroutine(floatToPoint(closestDockPos));
                    }
                    else boardOff(closestDockPos);
                }
            }
        }

        gameObject.GetComponent<Collider>().enabled = true; //to fix bug where object stays disabled?
    }

    public virtual IEnumerator floatToPoint(Vector3 target)
    {
        floatToPointID++;

        int internalID = floatToPointID;

        float magnitude = 0;

        floatToPointTarget = target;
        // The cursor marks the raw target, before any snapping to a dock.
        cursorTransform.position = target;

        boatReachedDestination = false;

        boardingOff = isDestinationOnShore(target);

         if(boardingOff)
         {
            foreach(GameObject obj in ducks)
            {
                obj.SendMessage("stopFollowingCaterpillar");
            }

            // Shore targets are replaced by the nearest dock, and the cursor is dropped to y = 0.
            target = findClosestDock(target);

            Vector3 cursorPos = cursorTransform.position;

            cursorPos.y = 0;

            cursorTransform.position = cursorPos;
        }

        // The camera follows the caterpillar only at snap point a when heading over water, or at
        // snap point b when heading ashore.
        if(CameraScript.currentSnapPointName == "CameraSnapPoint-Water-a" && boardingOff == false) Camera.main.SendMessage("followCaterpillar");
        if(CameraScript.currentSnapPointName == "CameraSnapPoint-Water-b" && boardingOff == true) Camera.main.SendMessage("followCaterpillar");

        navMeshAgent.SetDestination(target);
        navMeshAgent.Resume();

        caterpillar.SendMessage("lookAtObjectOfInterest", cursorTransform);

        // Runs until the ID changes, either through a newer call or through the arrival step
        // below.
        while(floatToPointID == internalID)
        {
            magnitude = navMeshAgent.velocity.sqrMagnitude;

            // Plays only on the frame the squared speed rises past 6. For example, going from 4 to
            // 7 plays the sound, but 7 to 8 does not.
            if(magnitude > 6 && prevVelocity < 6) //6 is min velocity for swooosh sound
            {
                GetComponent<AudioSource>().PlayOneShot(swooshInWaterSounds[UnityEngine.Random.Range(0, swooshInWaterSounds.Length)]);
                GameObject.FindGameObjectWithTag("GameData").SendMessage("caterpillarHadFun");
            }

            prevVelocity = magnitude;

            // Arrival needs a computed path, the agent within stopping distance, and either no
            // path left or zero speed.
            if(!navMeshAgent.pathPending && navMeshAgent.remainingDistance <= navMeshAgent.stoppingDistance)
            {
                if(!navMeshAgent.hasPath || navMeshAgent.velocity.sqrMagnitude == 0)
                {
                    //caterpillar transition off leaf
                    boatReachedDestination = true;

                    if(boardingOff) boardOff(target);

                    // Ends this loop after arrival.
                    floatToPointID++;

                    caterpillar.SendMessage("makeObjOfInterestNull");

                    caterpillar.SendMessage("lookAround");
                }
            }

            yield return null;
        }
    }

    public virtual IEnumerator caterpillarJumpedOnLeaf()
    {
        caterpillarJumpedOnLeafID++;

        int internalID = caterpillarJumpedOnLeafID;

        caterpillarOnLeaf = true;
        gameObject.GetComponent<Collider>().enabled = false;

        gameObject.SendMessage("punchDown");

         Vector3 closestDockPos = findClosestDock(gameObject.transform.position);

        //when caterpillar is close to dock, move away from it!
        if((gameObject.transform.position - closestDockPos).sqrMagnitude < 25)
        {
            // Within 5 units of a dock (squared distance below 25), the boat moves 5 units
            // horizontally away from it. For example, a boat at (3,0,0) with a dock at the origin
            // targets (8,0,0).
            Vector3 dirVectorNormalized = gameObject.transform.position - closestDockPos;

            dirVectorNormalized.y = 0;
            dirVectorNormalized = dirVectorNormalized.normalized;

            Vector3 floatToPos = gameObject.transform.position + dirVectorNormalized * 5;

            StartCoroutine(floatToPoint(floatToPos));
            Camera.main.SendMessage("focusOn", floatToPos);
        }

        yield return new WaitForSeconds(2);

        // Runs only if no later jump happened and the caterpillar is still aboard after the
        // 2-second wait.
        if(caterpillarJumpedOnLeafID == internalID && caterpillarOnLeaf)
        {
            foreach(GameObject obj in ducks)
            {
                obj.SendMessage("followCaterpillar");
            }

            StartCoroutine(saleCorrection());
        }
    }

    public virtual bool isDestinationOnShore(Vector3 targetPos)
    {
        // Casts down from height 1. The result is true only when the first hit is an object named
        // "Floor".
        targetPos.y = 1;

        Ray touchRay = new Ray(targetPos, Vector3.down);
        RaycastHit touchRayCollided = new RaycastHit();

        if(Physics.Raycast(touchRay, out touchRayCollided))
        {
            if(touchRayCollided.collider.gameObject.name == "Floor")
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Ends the ride: it hands the drop-off point to the caterpillar, releases the ducks and
    /// re-enables taps.
    /// </summary>
    public virtual void boardOff(Vector3 shoreDropOffPosition)
    {
        print("Boarding off");

        caterpillarOnLeaf = false;

        caterpillar.SendMessage("boardOff", shoreDropOffPosition);

        foreach(GameObject obj in ducks)
        {
            obj.SendMessage("stopFollowingCaterpillar");
        }

        gameObject.GetComponent<Collider>().enabled = true;
    }

    public virtual void caterpilarLiftOff()
    {
        gameObject.GetComponent<Collider>().enabled = true;

        // Bumping the ID ends any running floatToPoint, so it cannot later call boardOff.
        floatToPointID++; //lock in target
        navMeshAgent.Stop();

        caterpillarOnLeaf = false;

        foreach(GameObject obj in ducks)
        {
            obj.SendMessage("stopFollowingCaterpillar");
        }
    }

    /// <summary>
    /// While the caterpillar is aboard, it turns the sail model's local y each frame toward a
    /// target angle. SmoothDampAngle smooths the turn with a time of 0.3 s.
    /// </summary>
    public virtual IEnumerator saleCorrection()
    {
        Vector3 dirVector;
        float angle;
        float deltaAngle;
        float targetAngle;

        float smooth = 0.3f;
        float yVelocity = 0.0F;

        while(caterpillarOnLeaf)
        {
            dirVector = Camera.main.transform.position - gameObject.transform.position;

            // Vector3.Angle is unsigned (0 to 180), so this gives 90 to 270 whatever side the
            // camera is on.
            angle = Vector3.Angle(Vector3.right, dirVector) + 90;
            deltaAngle = Mathf.DeltaAngle(gameObject.transform.eulerAngles.y, angle);

            // When the boat's heading is within 30° of that angle, the sail swings to 60° on the
            // side opposite the sign of deltaAngle.
            if(Mathf.Abs(deltaAngle) < 30) //straight forward
            {
                if(deltaAngle >= 0)
                {
                    targetAngle = -60;
                }
                else
                {
                    targetAngle = 60;
                }
            }
            else //angled
            {
                //calculate desired angle
                Vector3 bucketAngles = gameObject.transform.eulerAngles;

                gameObject.transform.LookAt(floatToPointTarget);
                deltaAngle = Mathf.DeltaAngle(bucketAngles.y, gameObject.transform.eulerAngles.y);

                gameObject.transform.eulerAngles = bucketAngles;

                if(deltaAngle > 80) deltaAngle = 80;
                if(deltaAngle < -80) deltaAngle = -80;

                targetAngle = deltaAngle;
            }

            float yAngle = Mathf.SmoothDampAngle(sale.localEulerAngles.y, targetAngle, ref yVelocity, smooth);
            Vector3 eulerLocalRotation = sale.localEulerAngles;
            eulerLocalRotation.y = yAngle;

            sale.localEulerAngles = eulerLocalRotation;

            yield return null;
        }
    }

    public virtual Vector3 findClosestDock(Vector3 floorPos)
    {
        // Docks carry the "Respawn" tag. If none has x above 0, the input position is returned
        // unchanged.
        GameObject[] docks = GameObject.FindGameObjectsWithTag("Respawn"); //find docks
        Vector3 closestDockPos = floorPos;
        float smallestDistance = Mathf.Infinity;

        float currDistance;

        foreach(GameObject dock in docks)
        {
            if(dock.transform.position.x <= 0) continue; //kludge

            currDistance = (dock.transform.position - floorPos).sqrMagnitude;

            if(currDistance < smallestDistance)
            {
                closestDockPos = dock.transform.position;
                smallestDistance = currDistance;
            }
        }

        return closestDockPos;
    }

    #pragma warning disable 162
    public virtual void Main() {}
}
