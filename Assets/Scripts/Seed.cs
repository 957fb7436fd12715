using System.Collections;
using UnityEngine;

public class Seed : MonoBehaviour {

  // FLOWER INFORMATION

  // "ThreePetal"
  // flowerType
  public string flowerType; // Should apply to: Flower Stages, Flowers And Seeds

  // INDEX NUMBERS
  // 0,1,2,3,4,5
  // index
  public int index; // Should apply to: Flower Stages

  // OTHER STUFF

  // All the possible locations where the seed can be snapped
  GameObject[] snapPoints;

  // All the possible locations where the seed can be snapped, corresponds with snapPoints
  public Vector3[] snapPositions; // PUBLIC FOR DEBUG PURPOSES, TO APPEAR IN THE INSPECTOR

  // The angles of the seed when it's dragged around
  public Vector3 liftEulerAngles = new Vector3(0, -128, 0);

  // The distance from a snapPoints X, Z position in which the seed is snapped
  public float snapDistance = 0.175f;

  // The index of the snapPoint that the seed is snapped to
  private int closestSnapPointIndex = -1;

  /// <summary>
  /// This is the snap radius in pixels, squared so it can be compared with squared screen
  /// distances. For example, 0.175 on a 1000 px screen gives 175 px, stored as 30625.
  /// </summary>
  private float snapSqrDistance;

  // The angle that the seed is targeted to be in when it's picked up
  private Vector3 targetEulerAngles;

  // The current angle of the seed
  private Vector3 currentEulerAngles;

  private Vector3 targetPosition;

  private float smoothTime = 0.3f;

  private float velocityX;

  private float velocityY;

  private Vector3 velocity = Vector3.zero;

  private float targetSnapPointYPosition;

  // Used to store the initial position of the seed
  private Vector3 initPosition;

  // Used to store the initial angles of the seed
  private Vector3 initEulerAngles;




  // Sounds for Seed and Flower
  public AudioClip plantSound;





  // SCRIPTS & PREFABS
  private FlowersAndSeeds flowersAndSeedsScript;





  // SHADOWS
  public Transform shadow;
  private Vector3 shadowInitScale;

  /// <summary>
  /// Each coroutine captures one of these IDs and stops once the ID moves on. Incrementing an ID
  /// cancels the matching coroutine.
  /// </summary>
  private int dropID = 0;
  private int respawnID = 0;
  private int wiggleID = 0;
  private float smallestDist = Mathf.Infinity;

  // Runs before Start() method, used for anything that must occur before everything else in the game
  public virtual void Awake() {
    // Hides the seeds at the start of the game
    this.GetComponent<Renderer>().enabled = false;
  }

  // Runs before FirstUpdate(), only runs once when the script is enabled
  public virtual void Start() {
    // Set the seed initial variables
    snapSqrDistance = Screen.height * snapDistance * (Screen.height * snapDistance);
    
    // The pose is captured before the first respawn. Drop and respawn always return here.
    initPosition = transform.position;
    initEulerAngles = transform.eulerAngles;



    // Sets scripts and prefabs
    flowersAndSeedsScript = (FlowersAndSeeds)GameObject.Find("FlowersAndSeeds").GetComponent(typeof(FlowersAndSeeds));



    // SHADOW
    shadowInitScale = shadow.localScale;

    // If no "SeedTarget" exists, respawn does nothing and the seed stays invisible from Awake.
    StartCoroutine(respawn());
  }

  // Runs like a multiloop for pickup detection, tap is as long as long as the finger/mouse stays still
  public virtual void OnFingerDown(ArgumentTouch argumentTouch) {
    // Picking the seed up cancels any drop or respawn in progress.
    dropID += 1;
    respawnID += 1;
    // Targets are re-queried on every pickup so the list matches what exists now. snapPositions is
    // kept parallel to it.
    snapPoints = GameObject.FindGameObjectsWithTag("SeedTarget");
    fillSnapPositions();

    closestSnapPointIndex = -1;
    GetComponent<Collider>().enabled = false;

    gameObject.tag = "DraggedObject";

    GameObject.FindGameObjectWithTag("Caterpillar").SendMessage("lookAtObjectOfInterest", transform);
  }

  // Runs after the user presses down on a seed and the seed hasn't dropped yet, runs like a multidown, each frame of movement equals a new call
  public virtual void OnFingerDrag(ArgumentTouch argumentTouch) {
    float distance = -Camera.main.transform.position.z + 2f;
    float tempTouchPoint = argumentTouch.touch.position.y / Screen.height;
    // Touch height maps to depth from the camera. At half screen height, 0.25 × 28.6 - 6 gives
    // 1.15. Anything below 0.25 of the screen clamps to -3.
    float canClampYPosValue = (tempTouchPoint - 0.25f) * 10f * 2.86f - 6f;
    canClampYPosValue = Mathf.Clamp(canClampYPosValue,- 3, 3);
    distance = canClampYPosValue - Camera.main.transform.position.z;
    transform.position = Camera.main.ScreenToWorldPoint(new Vector3(argumentTouch.touch.position.x, argumentTouch.touch.position.y, distance));
    
    // The dragged seed never goes below y 1.5.
    if(transform.position.y < 1.5f){
      Vector3 tempPosition = transform.position;
      tempPosition.y = 1.5f;
      transform.position = tempPosition;
    }

    
    // Finds the current angles of the seed (Number between -360 & 360)
    currentEulerAngles = transform.eulerAngles;



    // Check if a snapPoint is within a certain distance of the seed
    closestSnapPointIndex = getClosestSnapPointIndex(argumentTouch.touch.position);
    if(closestSnapPointIndex == -1)
    { 
      targetEulerAngles = liftEulerAngles;
      targetSnapPointYPosition = 0;
    }
    else
    {
      // This is 1 on the snap point and 0 at the radius edge. A squared distance of a quarter of
      // the radius squared pulls the seed 75% of the way to the target.
      float normalizedDist = 1 - smallestDist/snapSqrDistance;

      transform.position = Tween.Linear(normalizedDist, transform.position, snapPositions[closestSnapPointIndex] - transform.position, 1.0f);
      float tempTransformPositionZ = Tween.Linear(normalizedDist, transform.position.z, snapPositions[closestSnapPointIndex].z - transform.position.z, 1.0f);
      transform.position = new Vector3(transform.position.x, transform.position.y, tempTransformPositionZ);
      targetSnapPointYPosition = snapPoints[closestSnapPointIndex].transform.position.y;
    }



    // Smooths the X & Y angles
    float tempEulerX = Mathf.SmoothDampAngle(transform.eulerAngles.x, targetEulerAngles.x, ref velocityX, smoothTime);
    transform.eulerAngles = new Vector3(tempEulerX, transform.eulerAngles.y, transform.eulerAngles.z);
    float tempEulerY = Mathf.SmoothDampAngle(transform.eulerAngles.y, targetEulerAngles.y, ref velocityY, smoothTime);
    transform.eulerAngles = new Vector3(transform.eulerAngles.x, tempEulerY, transform.eulerAngles.z);

    // Sets the Z angle to zero whenever the user's finger is on the screen
    transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, 0);
  }

  // Runs when the seed is released. If the snapPointIndex is empty, the seed falls back into the ground and resets itself.
  public virtual void OnFingerUp(ArgumentTouch argumentTouch) {
    // Set tag back to Seed
    gameObject.tag = "Untagged";

    if(closestSnapPointIndex == -1) // No flower here, go back to initial position and make seed falling sound once hitting ground
      StartCoroutine(drop());
    else {
      if(plantSound != null) GetComponent<AudioSource>().PlayOneShot(plantSound, 0.67f); // Make flower making sound once planted
      StartCoroutine(plantThisSeed(closestSnapPointIndex)); // Fade in seed because snapPointIndex contains an emtpy flower
    }
  }

  // If the input is disabled, drop back into initialPosition
  public virtual void inputDisabled() {
    StartCoroutine(drop());
  }



  /// <summary>
  /// The seed snaps to the target and reports the planting, then sinks 1 unit over 1.5 s. After
  /// that the same object is reused as the next seed.
  /// </summary>
  public virtual IEnumerator plantThisSeed(int snapPointIndex) {
    GetComponent<Collider>().enabled = false;
    transform.position = snapPoints[snapPointIndex].transform.position;
    transform.eulerAngles = liftEulerAngles;
    transform.parent = snapPoints[snapPointIndex].transform.parent;

    // Tells the Flowers and Seeds script that a seed was planted in a certain index
    flowersAndSeedsScript.flowerPlanted(snapPoints[snapPointIndex], flowerType);

    // declare vars
    float time = Time.deltaTime;
    float startValue = transform.position.y;
    float changeInValue = -1f;
    float duration = 1.5f; //seconds

    // tween over time
    while(time < duration) {
      float tweenedValue = Tween.Linear(time, startValue, changeInValue, duration);
      transform.position = new Vector3(transform.position.x, tweenedValue, transform.position.z);
      
      time += Time.deltaTime;
      yield return null;
    }

    // The tag is restored first, so if no targets remain this seed is also among those told to
    // fade out.
    gameObject.tag = "Seed";
    snapPoints = GameObject.FindGameObjectsWithTag("SeedTarget");
    if(snapPoints.Length > 0)
    {
      // Respawning moves this object back to initPosition; the planted flower is left to
      // FlowersAndSeeds.
      StartCoroutine(respawn());
    }
    else
    {
      var seedsInTheScene = GameObject.FindGameObjectsWithTag("Seed");
      foreach(GameObject seedInTheScene in seedsInTheScene)
      {
        seedInTheScene.SendMessage("fadeOut");
      }
    }
    //waits, for 0.5 seconds, so the caterpillar sets the plants with looking at him more natural
    yield return new WaitForSeconds(0.5f);
    GameObject.FindGameObjectWithTag("Caterpillar").SendMessage("makeObjOfInterestNull");
  }

  // Runs when seed is dropped, tweens it back to it's initial position
  public virtual IEnumerator drop() {
    dropID += 1;
    // A later pickup or drop changes dropID, which stops this tween and skips the final snap. The
    // caterpillar message is still sent either way.
    int internalID = dropID;

    Vector3 tempEulers = transform.eulerAngles;
    tempEulers.x = 0;
    transform.eulerAngles = tempEulers;

    Vector3 tempEulers2 = transform.eulerAngles;
    tempEulers2.z = 0;
    transform.eulerAngles = tempEulers2;

    gameObject.tag = "Seed";
    
    float time = Time.deltaTime;
    Vector3 startValue = this.transform.position; // initial startValue
    Vector3 changeInValue = initPosition - startValue; // changeIn from initial startValue
    // This is a free-fall time with gravity 15, sqrt(2h / g). A 1.2-unit fall takes 0.4 s. Zero
    // height skips the loop and snaps at once.
    float duration = Mathf.Sqrt((Mathf.Abs(changeInValue.y) * 2) / 15.0f);
    
    Vector3 startAngles = Geometry.EulerAnglesToHumanAngles(this.transform.eulerAngles);
    Vector3 changeInAngles = Geometry.EulerAnglesToHumanAngles(initEulerAngles) - startAngles;

    while(time < duration && this.dropID == internalID) {
      transform.position = Tween.Linear(time, startValue, changeInValue, duration);
      // X and Z move linearly while Y is replaced with an accelerating curve, so the seed appears
      // to fall.
      float tweenedY = Tween.QuadIn(time, startValue.y, changeInValue.y, duration);
      Vector3 tempV3 = this.transform.position;
      tempV3.y = tweenedY;
      this.transform.position = tempV3; 
      
      // Tweens the angle back into the initial pos
      this.transform.eulerAngles = Tween.QuadOut(time, startAngles, changeInAngles, duration);
      time += Time.deltaTime;
      yield return null;
    }

    if(this.dropID == internalID) {
      transform.position = initPosition;
      transform.eulerAngles = initEulerAngles;
      GetComponent<Collider>().enabled = true;
    }
    GameObject.FindGameObjectWithTag("Caterpillar").SendMessage("makeObjOfInterestNull");
  }

  // Runs when seed is placed at start of game, plays popping sound and scales seed up from 0 to 1
  public virtual IEnumerator respawn() {
    snapPoints = GameObject.FindGameObjectsWithTag("SeedTarget");
    if(snapPoints.Length > 0) {
      respawnID += 1;
      int internalID = respawnID;
      GetComponent<Collider>().enabled = true;
      transform.position = initPosition;
      transform.eulerAngles = initEulerAngles;

      // The temporary parent sits at y 0, so scaling and wiggling pivot on the ground point below
      // the seed.
      GameObject seedParent = new GameObject();
      seedParent.transform.position = transform.position;

      Vector3 tempTransformPosition = seedParent.transform.position;
      tempTransformPosition.y = 0;
      seedParent.transform.position = tempTransformPosition;
      transform.parent = seedParent.transform;
   
      float time = Time.deltaTime;
      float duration = 3f;
      this.StartCoroutine(this.startWiggle(seedParent.transform));
      float tweenedValue = 0;
      GetComponent<Renderer>().enabled = true;

      // A pickup ends this early, but the cleanup below still runs, so the seed jumps to full
      // scale.
      while(time < duration && this.respawnID == internalID) {
        tweenedValue = Tween.QuadOut(time, 0, 1f, duration);
        seedParent.transform.localScale = Vector3.one * tweenedValue;
        this.shadow.localScale = this.shadowInitScale * tweenedValue;

        time += Time.deltaTime;
        yield return null;
      }

      // increments to make sure it will stop after the seed is being moved away
      wiggleID += 1;
      seedParent.transform.localScale = Vector3.one;
      this.shadow.localScale = this.shadowInitScale;
      transform.parent = null;
      Destroy(seedParent);
    }
  }

  //when this seed should disappear...
  public virtual IEnumerator fadeOut() {
    GetComponent<Collider>().enabled = false;
    float time = Time.deltaTime;
    float duration = .5f;
    float tweenedValue = 0;
    Renderer rend = GetComponent<Renderer>();
    // A random delay of up to 0.5 s staggers the seeds fading out together.
    float randomWaitTime = Random.Range(0, 0.5f);
    yield return new WaitForSeconds(randomWaitTime);
    // The shadow's alpha is then capped by this seed's alpha, so it fades along with it.
    shadow.SendMessage("makeReadParentAlpha");
    while(time < duration) {
      tweenedValue =Tween.Linear(time, 1f, -1f, duration);
      Color col = rend.material.color;
      col.a = tweenedValue;
      rend.material.color = col;
      time += Time.deltaTime;
      yield return null;
    }
    Destroy(gameObject);
  }

  // Wiggles the angles of the target transform randomly until it is stopped
  public virtual IEnumerator startWiggle(Transform targetTransform) {
    // Starting a new wiggle takes a fresh ID, which stops any earlier wiggle.
    wiggleID += 1;
    int internalID = wiggleID;
    
    float wiggleAmount = 6;
    Vector3 initValue =  Geometry.EulerAnglesToHumanAngles(targetTransform.eulerAngles);
    Vector3 startValue;
    Vector2 randomCircleValue;
    Vector3 targetValue;
    Vector3 changeInValue;
    float time;
    float duration;
    int loopCounterTillWiggleTransformReset = 0;


    while(wiggleID == internalID) {
      loopCounterTillWiggleTransformReset += 1;
      // Time starts at about one 60 fps frame.
      time = 0.0167f;
      startValue = Geometry.EulerAnglesToHumanAngles(targetTransform.eulerAngles);
      
      // Each step picks a random tilt of up to 6 degrees on X and Z around the starting angles.
      randomCircleValue = (Random.insideUnitCircle)*wiggleAmount;
      targetValue = new Vector3(randomCircleValue.x, 0, randomCircleValue.y) + initValue;
      changeInValue = targetValue - startValue;

      duration = Random.Range(0.05f, 0.1f);

      while(time < duration && wiggleID == internalID) {
        targetTransform.eulerAngles = Tween.QuadInOut(time, startValue, changeInValue, duration);
        
        time += Time.deltaTime;
        yield return null;
      }

      // Stops the wiggle once the loop has run too many times
      if(loopCounterTillWiggleTransformReset > 100)
        wiggleID += 1;
    }
  }

  // Finds the closest snapPoint to the seed
  public virtual int getClosestSnapPointIndex(Vector2 touchPos) {
    // This returns -1 when no target is strictly inside the radius. It also leaves smallestDist
    // set for OnFingerDrag to read.
    Vector2 snapScreenPosition = new Vector2(0, 0);
    smallestDist = Mathf.Infinity;
    float currentDist = 0;
    int snapPointIndex = -1;

    for(int i = 0; i < snapPoints.Length; i++) {
      snapScreenPosition = Camera.main.WorldToScreenPoint(snapPoints[i].transform.position);
      currentDist = (touchPos - snapScreenPosition).sqrMagnitude;

      if(currentDist < smallestDist && currentDist < (snapSqrDistance)) {
        snapPointIndex = i;
        smallestDist = currentDist;
      }
    }
    return snapPointIndex;
  }

  // Fills an array with positions of where to snap planted seeds
  public virtual void fillSnapPositions() {
    snapPositions = new Vector3[snapPoints.Length];

    for(int i = 0; i < snapPoints.Length; i++) {
      snapPositions[i] = snapPoints[i].transform.position;
    }
  }

  public virtual void setIndex(int i) {
    index = i;
  }


  // REDUNDANT METHODS
  public virtual void OnFingerUpAsButton() {}

  public virtual void OnFingerOver() {}

  public virtual void OnFingerOverPassed() {}



  public virtual void Main() {
  }
} // EOF
