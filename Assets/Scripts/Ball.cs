/*
 * Lets the player drag a ball out of a toy box, throw it or drop it back, and messages the
 * caterpillar at each step. While the ball is held its rigidbody is kinematic and drags set its
 * position directly. On release the ball either snaps home or gets its sampled drag displacement
 * as velocity. ID-guarded coroutines then watch for falls and for the chase ending.
 */
using UnityEngine;

using System.Collections;
[System.Serializable]
public class Ball : MonoBehaviour {
    public float dragDistanceFromCamera = 5.0f;
    public float throwForce = 100;
    public AudioClip hitSoundClip;
    public AudioClip kickSoundClip;

    //Smooth motion parameters
    float smoothTime = 0.15f;
    float velocity = 0;

    Vector3 positionInToyBox;
    GameObject toyBoxlid;
    bool isOutOfBox = false;

    UnityEngine.AI.NavMeshObstacle navMeshObstacle;

    public Transform lidClosedRefTransform;

    public Transform camSnapPointTransform;

    Vector3 pressedInPosition;

    Rigidbody rigidb;

    float z = 0;

    float deltaMovementTime;
    Vector3 prevPos;

    public virtual void Start(){
        transform.parent = null;
        // Detaching keeps the world position but stops the ball following its old parent; that
        // position is the home spot used for snapping back and for the distance checks.
        positionInToyBox = transform.position;

        toyBoxlid = GameObject.FindGameObjectWithTag("ToyBox");

        navMeshObstacle = (UnityEngine.AI.NavMeshObstacle)gameObject.GetComponent(typeof(UnityEngine.AI.NavMeshObstacle));

        // The lid-closed reference is detached too, so its position stays fixed as the pressed-in
        // start point for readLidOpenProgress.
        lidClosedRefTransform.parent = null;
        pressedInPosition = lidClosedRefTransform.position;

        GameObject[] cameraSnapPointsGO = GameObject.FindGameObjectsWithTag("CameraSnapPoint");
        // Picks the nearest object tagged CameraSnapPoint; squared distances give the same
        // ordering without a square root.
        float minDistance = Mathf.Infinity;
        for(var i = 0; i < cameraSnapPointsGO.Length; i++){
            float distance = (cameraSnapPointsGO[i].transform.position - transform.position).sqrMagnitude;
            if(distance < minDistance){
                camSnapPointTransform = cameraSnapPointsGO[i].transform;
                minDistance = distance;
            }
        }

        rigidb = GetComponent<Rigidbody>();
    }

    public virtual void toyboxIsPresent(Vector3 positionInToyboxArg, Vector3 pressedInPositionArg, GameObject toyBoxlidArg){
        positionInToyBox = positionInToyboxArg;
        toyBoxlid = toyBoxlidArg;
        pressedInPosition= pressedInPositionArg;
    }

    public virtual void OnFingerDown(ArgumentTouch argumentTouch){
        // Bumping this ID ends any running fallCheck loop while the ball is held.
        fallCheckID++;

        rigidb.isKinematic = true;

        z = positionInToyBox.z - Camera.main.transform.position.z;


        GameObject.FindWithTag("Caterpillar").SendMessage("ballPickedUp");

        // Cleared so a tap with no drag throws the ball with zero velocity.
        deltaPos = Vector3.zero;

        // Depth grows with touch height: at 0.9 of the screen height it equals
        // dragDistanceFromCamera, e.g. 5; at the bottom edge 5 + (-0.9)*5 = 0.5; at the top 5.5.
        float finalZ = dragDistanceFromCamera + (argumentTouch.touch.position.y - 0.9f * Screen.height) / Screen.height * dragDistanceFromCamera;

        Vector3 dragPosition = Camera.main.ScreenToWorldPoint(new Vector3(argumentTouch.touch.position.x, argumentTouch.touch.position.y, finalZ));
        prevPos = dragPosition;
        navMeshObstacle.enabled = false;
    }

    public virtual void OnFingerDrag(ArgumentTouch argumentTouch){
        Vector2 toyBoxScreenPos = Camera.main.WorldToScreenPoint(positionInToyBox);

        // The snap radius around the toy box's screen point is 20% of screen height above it and
        // 5% when the touch is below it.
        float normStartY = Screen.height * 0.2f;
        if(argumentTouch.touch.position.y < toyBoxScreenPos.y)
            normStartY = Screen.height * 0.05f;


        float finalZ = dragDistanceFromCamera + (argumentTouch.touch.position.y - 0.9f * Screen.height) / Screen.height * dragDistanceFromCamera;

        Vector3 dragPosition = Camera.main.ScreenToWorldPoint(new Vector3(argumentTouch.touch.position.x, argumentTouch.touch.position.y, finalZ));

        float distance = (argumentTouch.touch.position - toyBoxScreenPos).magnitude;
        float normDistance = distance / normStartY;
        // Inside the radius the position comes from Tween.QuadIn between the box position and the
        // drag point, with normDistance as progress; below the box that progress is forced to 0.
        if(normDistance < 1){
            if(argumentTouch.touch.position.y < toyBoxScreenPos.y)
                normDistance = 0;
            //If above the toybox, go between point on toybox and touched point
            transform.position = Tween.QuadIn(normDistance, positionInToyBox, dragPosition - positionInToyBox, 1);

            float yValue = Tween.Linear(normDistance, positionInToyBox.y, dragPosition.y - positionInToyBox.y, 1);
            Vector3 pos = transform.position;
            pos.y = yValue;
            transform.position = pos;
            toyBoxlid.SendMessage("toyPointingAtToyBox");
        }
        else{//If above the normStartY, go between point on normStartY and touched point
            // The result is also kept in the z field. With the default distance of 5, any touch
            // under 0.9 of the screen height gives less than 5; a touch at half height gives 3,
            // which the clamp raises to 5.
            z = dragDistanceFromCamera + (argumentTouch.touch.position.y - 0.9f * Screen.height) / Screen.height * dragDistanceFromCamera;
            if(z < 5)
                z = 5;
            transform.position = Camera.main.ScreenToWorldPoint(new Vector3(argumentTouch.touch.position.x, argumentTouch.touch.position.y, z));
        }

        //--calcular deltaMovement
        deltaMovementTime += Time.deltaTime;
        // Displacement is sampled once at least 0.05 seconds have built up, so deltaPos spans that
        // window rather than a single frame.
        if(deltaMovementTime > 0.05f){
            deltaMovementTime = 0;

            deltaPos = transform.position - prevPos;
            prevPos = transform.position;
        }
    }

    Vector3 deltaPos;
    public virtual void OnFingerUp(ArgumentTouch argumentTouch){
        print("----Ball Finger Up-------");
        GameObject caterpillarGameObject = GameObject.FindWithTag("Caterpillar");
        Vector2 toyBoxScreenPos = Camera.main.WorldToScreenPoint(positionInToyBox);

        float normStartY = Screen.height * 0.2f;
        if(argumentTouch.touch.position.y < toyBoxScreenPos.y)
            normStartY = Screen.height * 0.05f;


        float distance = (argumentTouch.touch.position - toyBoxScreenPos).magnitude;
        float normDistance = distance / normStartY;

        navMeshObstacle.enabled = false;
        if(normDistance < 1){
            //Put ball back in toybox
            transform.position = positionInToyBox;
            caterpillarGameObject.SendMessage("ballPutToBox");
            isOutOfBox = false;
        }
        else{
            StartCoroutine(fallCheck());
            //Caterpillar goes for the ball
            Collider caterpilarCollider = caterpillarGameObject.GetComponent<Collider>();
            if(caterpilarCollider.enabled)
                Physics.IgnoreCollision(caterpilarCollider, GetComponent<Collider>());

            // The two scalings combine to deltaPos * 20, so a sampled displacement of 0.5 units
            // becomes a velocity of 10.
            deltaPos = deltaPos * 0.4f;

            deltaPos = deltaPos * 50;

            rigidb.isKinematic = false;
            rigidb.velocity = deltaPos;

            caterpillarGameObject.SendMessage("chaseBall");
            isOutOfBox = true;
            StartCoroutine(checkWhenCaterpillarFinishChasing());
        }

    }

    int checkWhenCaterpillarFinishChasingID = 0;
    /// <summary>
    /// Each call bumps the ID so older loops stop. The newest one polls every 0.2 seconds until
    /// CaterpillarAI.currentActivity is no longer ChasingBall, then re-enables the obstacle if the
    /// ball is still out.
    /// </summary>
    public virtual IEnumerator checkWhenCaterpillarFinishChasing(){
        checkWhenCaterpillarFinishChasingID++;
        int internalID = checkWhenCaterpillarFinishChasingID;

        while(checkWhenCaterpillarFinishChasingID == internalID && CaterpillarAI.currentActivity == "ChasingBall")
            yield return new WaitForSeconds(0.2f);

        if(checkWhenCaterpillarFinishChasingID == internalID && isOutOfBox)
            navMeshObstacle.enabled = true;
    }

    int fallCheckID = 0;
    /// <summary>
    /// Repeats every 2 seconds until a new fallCheck or a finger down changes the ID, resetting the
    /// ball whenever it is below y = 0.
    /// </summary>
    public virtual IEnumerator fallCheck(){
        fallCheckID++;
        int internalID = fallCheckID;

        while(fallCheckID == internalID){
            if(transform.position.y < 0)
                resetPosition();

            yield return new WaitForSeconds(2);
        }
    }

    public virtual void resetPosition(){
        print("Reseting ball position!");
        rigidb.velocity = Vector3.zero;
        transform.position = new Vector3(-57.3f, 5, 5.46f);
    }

    private bool isOnScreen = false;
    /// <summary>
    /// A thrown ball that no camera sees is moved to within 6 units on x of the snap point, at y 1
    /// and z 2.5. Its rigidbody is kinematic during the move and dynamic again afterwards.
    /// </summary>
    public virtual void OnBecameInvisible()
    {
        isOnScreen = false;
        if(isOutOfBox){
            print("Reseting ball position!");
            rigidb.velocity = Vector3.zero;
            rigidb.isKinematic = true;
            transform.position = new Vector3(Mathf.Clamp(transform.position.x, camSnapPointTransform.position.x - 6, camSnapPointTransform.position.x + 6), 1, 2.5f);
                
            GameObject caterpillarGameObject = GameObject.FindWithTag("Caterpillar");
            caterpillarGameObject.SendMessage("ballOffScreen");
            navMeshObstacle.enabled = true;

            rigidb.isKinematic = false;
            }
    }
    public virtual void OnBecameVisible(){
        isOnScreen = true;
    }

    public virtual void OnCollisionEnter(Collision collision){
        // Volume is the square of the clamped speed scaled to 0..1, so a speed of 10 gives 0.25
        // and plays at 0.35. Impacts under about 4.5 stay silent.
        float relativeVelocity = Mathf.Clamp(collision.relativeVelocity.magnitude, 0, 20) * 0.05f;
        relativeVelocity *= relativeVelocity;

        if(relativeVelocity > 0.05f)
            GetComponent<AudioSource>().PlayOneShot(hitSoundClip, relativeVelocity + 0.1f);
    }

    public virtual void doKickSound(){
        GetComponent<AudioSource>().PlayOneShot(kickSoundClip, 0.2f);
    }

    /// <summary>
    /// While the ball is in the box it follows the lid, moving from pressedInPosition toward
    /// positionInToyBox with the lid's progress; once thrown it ignores the lid.
    /// </summary>
    public virtual void readLidOpenProgress(float lidAngleProgress){
        if(isOutOfBox)
            return;

        transform.position = Tween.Linear(lidAngleProgress, pressedInPosition, positionInToyBox - pressedInPosition, 1);
    }
}
