/*
 * Lets the player swing a toy box lid open or shut by dragging a finger around it on screen, then
 * on release animates the lid to fully open (-110 degrees about local x) or shut (0). The touch
 * handlers and the two animation coroutines share humanLidYAngle as the current lid angle. They
 * also share animateID, a counter that lets the newest touch or animation cancel whichever
 * animation is running. Each change of angle is turned into a 0 to 1 open progress and sent to
 * every object in objectsThatReadProgress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public enum ToyBoxState {Opening, Closing, Open, Closed};
[System.Serializable]
public class ToyBoxLid : MonoBehaviour
{
      /// <summary>
      /// Becomes Open or Closed only when an animation finishes without interruption, or at once in
      /// toyPointingAtToyBox; OnFingerUp reads it to pick which release thresholds apply.
      /// </summary>
      public ToyBoxState toyBoxState = ToyBoxState.Closed;

      public float tapTime;
      public float initFingerAngle;
      public float initLidAngle;
      public AudioClip chestOpenSound;
      public AudioClip chestCloseSound;

      public GameObject[] objectsThatReadProgress;
      private AudioSource aSource;

      /// <summary>
      /// Current lid rotation about local x in degrees, kept between 0 (shut) and -110 (open) by
      /// the drag clamp and the animation targets.
      /// </summary>
      private float humanLidYAngle;
      
      public GameObject[] toys;

      public Transform hintPointA;
      public Transform hintPointB;

      /// <summary>
      /// Incremented by every finger down and every animation start; a running animation that finds
      /// a value different from the one it captured stops without snapping the lid.
      /// </summary>
      private int animateID = 0;

      public virtual void Start()
      {
            aSource = GetComponent<AudioSource>();

            // Detaching the hint points keeps their world positions fixed while the lid rotates.
            hintPointA.parent = null;
            hintPointB.parent = null;
      }

      // Custom Functions
      
      public virtual void OnFingerDown (ArgumentTouch argumentTouch)
      {
            // Touching the lid cancels any open or close animation that is running.
            animateID++;
            tapTime = Time.time;
            initLidAngle = humanLidYAngle;

            Vector2 centerOfLidOnScreen = Camera.main.WorldToScreenPoint(transform.position);
            // Vector2.Angle is unsigned (0 to 180), so the next two lines give it a sign: a touch
            // above the lid's screen centre ends up negative, one below ends up positive.
            initFingerAngle = Vector2.Angle(Vector2.right, argumentTouch.touch.position - centerOfLidOnScreen);
            if(argumentTouch.touch.position.y < centerOfLidOnScreen.y) initFingerAngle *= -1;
            initFingerAngle *= -1;
      }
      
      public virtual void OnFingerDrag (ArgumentTouch argumentTouch)
      {
            // positive angle means counter clock wise, negative means clock wise (?)
            Vector2 centerOfLidOnScreen = Camera.main.WorldToScreenPoint(transform.position);
            float fingerAngle = Vector2.Angle(Vector2.right, argumentTouch.touch.position - centerOfLidOnScreen);
            if(argumentTouch.touch.position.y < centerOfLidOnScreen.y) fingerAngle *= -1;
            fingerAngle *= -1;

            // The lid turns by how far the finger has swept around the centre since touch down.
            // Example: with the lid at 0 and the finger starting straight above (init -90), moving
            // up-left (-135) gives 0 + (-135 + 90) = -45.
            float lidAngle = (-initFingerAngle + fingerAngle) + initLidAngle;
            lidAngle = Mathf.Clamp(lidAngle, -110, 0);
            humanLidYAngle = lidAngle;
            
            Debug.Log(humanLidYAngle);
            transform.localEulerAngles = new Vector3(lidAngle, 0 , 0);
            float lidOpenProgress = getLidOpenPregress(lidAngle);
            for(int i = 0; i< objectsThatReadProgress.Length; i++)
            {
                  objectsThatReadProgress[i].SendMessage("readLidOpenProgress", lidOpenProgress);
            }
      }
      
      public virtual float getLidOpenPregress(float angle)
      {
            // Full progress is reached at -80, before the lid's -110 limit. Example: -40 gives
            // 0.5, -110 gives 1.375 clamped to 1, and any positive angle gives 0.
            float openProgress = angle / -80f;
            openProgress = Mathf.Clamp(openProgress, 0, 1);
            return openProgress;
      }
      
      public virtual void OnFingerUp ()
      {
          // A tap shorter than 0.2 seconds toggles the lid. Otherwise a closed lid opens if
          // dragged past -30, and an open lid closes unless it is still past -50, so a lid
          // released between -30 and -50 ends in the opposite state from the one it started in.
          if(toyBoxState == ToyBoxState.Closed)
          {
              if(Time.time - tapTime < 0.2f)
              {
                  print("tap time < 0.2, animating to open");
                  StartCoroutine(animateToOpen());
              }
              else if(humanLidYAngle < -30)
              {
                  print("Human Lid Angle: " + humanLidYAngle);
                  StartCoroutine(animateToOpen());
              }
              else
              {
                  print("Human Lid Angle: " + humanLidYAngle);
                  StartCoroutine(animateToClose());
              }
          }
          else
          {
              print("Tap time: " + (Time.time - tapTime));
              if(Time.time - tapTime < 0.2f)
              {
                  print("tap time < 0.2, animating to close");
                  StartCoroutine(animateToClose());
              }
              else if(humanLidYAngle > -50)
              {
                  StartCoroutine(animateToClose());
              }
              else
              {
                  StartCoroutine(animateToOpen());
              }
          }
      }
      
      public virtual IEnumerator animateToOpen()
      {
            animateID++;
            int thisAnimID = animateID;

            // Sent at the start of every opening animation, whether a tap, a drag or a toy
            // triggered it, and before it is known whether the animation completes.
            GameObject.FindGameObjectWithTag("GameData").SendMessage("toyBoxLidOpened");

            float startAngle = humanLidYAngle;
            float distanceInBetween = -110 - startAngle;
            float time = Time.deltaTime;
            // Speed is 100 degrees of travel per second: opening from 0 takes 1.1 seconds and from
            // -40 takes 0.7. A lid already at -110 gives a duration of 0, so the loop is skipped
            // and the lid goes straight to the final snap.
            float duration = Mathf.Abs(distanceInBetween) * 0.01f;

            aSource.Stop();
            aSource.clip = chestOpenSound;
            aSource.Play();
            while(time < duration && thisAnimID == animateID)
            {
                  // Tween.BounceOut is called with elapsed time, start angle, total change and
                  // duration; progress is broadcast every frame so listeners follow the animation.
                  humanLidYAngle = Tween.BounceOut(time, startAngle, distanceInBetween, duration);
                  transform.localEulerAngles = new Vector3(humanLidYAngle, 0, 0);
                  float lidOpenProgress = getLidOpenPregress(humanLidYAngle);
                  for(int i = 0; i< objectsThatReadProgress.Length; i++)
                  {
                        objectsThatReadProgress[i].SendMessage("readLidOpenProgress", lidOpenProgress);
                  }
                  time += Time.deltaTime;
                  yield return null;
            }

            // Only an uninterrupted animation snaps to the exact end angle and updates the state.
            if(thisAnimID == animateID)
            {
              humanLidYAngle = -110;
              transform.localEulerAngles = new Vector3(humanLidYAngle, 0, 0);
              toyBoxState = ToyBoxState.Open;
            }
      }
      
      public virtual IEnumerator animateToClose()
      {
            animateID++;
            int thisAnimID = animateID;

            float startAngle = humanLidYAngle;
            // Closing goes back to 0, so the change is the negated start angle; the duration
            // follows the same 100 degrees per second rule as opening.
            float distanceInBetween = -startAngle;
            float time = Time.deltaTime;
            float duration = Mathf.Abs(distanceInBetween) * 0.01f;

            aSource.Stop();
            aSource.clip = chestCloseSound;
            aSource.Play();

            while(time < duration && thisAnimID == animateID)
            {
                  humanLidYAngle = Tween.BounceOut(time, startAngle, distanceInBetween, duration);
                  transform.localEulerAngles = new Vector3(humanLidYAngle, 0, 0);
                  float lidOpenProgress = getLidOpenPregress(humanLidYAngle);
                  for(int i = 0; i< objectsThatReadProgress.Length; i++)
                  {
                        objectsThatReadProgress[i].SendMessage("readLidOpenProgress", lidOpenProgress);
                  }
                  time += Time.deltaTime;
                  yield return null;
            }

            if(thisAnimID == animateID)
            {
              humanLidYAngle = 0;
              transform.localEulerAngles = new Vector3(humanLidYAngle, 0, 0);
              toyBoxState = ToyBoxState.Closed;
            }   
      }
      
      public virtual void toyPointingAtToyBox()
      {
          if(toyBoxState == ToyBoxState.Closed)
          {
              // The state is set to Open before the animation runs, so a finger release during the
              // animation already uses the open-lid thresholds.
              toyBoxState = ToyBoxState.Open;
              StartCoroutine(animateToOpen());
          }
      }
      
      public virtual void OnDestroy()
      {        
          foreach(GameObject toy in toys)
          {
              Destroy(toy);
          }
          
          // When the caterpillar's current activity is one of these two chases, it is sent sit
          // after the toys are destroyed.
          if(CaterpillarAI.currentActivity == "ChasingBall" || CaterpillarAI.currentActivity == "ChasingRobot")
          {
              GameObject.FindGameObjectWithTag("Caterpillar").SendMessage("sit");
          }
      }
      public virtual void Main(){}
}
