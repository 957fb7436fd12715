/*
 * Scrolls this object horizontally inside set limits of its parent camera's view, driven by finger
 * down, drag and up messages. Drags map screen pixels to world units and damp any overshoot. On
 * release it starts an eased flick, eases back inside the limits, or reports a tap to the parent.
 * Bumping the shared flickMotionID cancels any running motion coroutine. The parent's texture
 * filtering switches to bilinear while moving and back to point at rest.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Navigation : MonoBehaviour
{
  /// <summary>
  /// setLimits keeps this no greater than rightMaxPos, so Clamp always gets a valid range.
  /// </summary>
  private float leftMaxPos;
  private float rightMaxPos;
  
  private Camera myCamera;
  private Vector2 initTouchScreenPosition;
  private Vector3 initTouchWorldPosition;
  private float initTouchTime;
  /// <summary>
  /// View width in world units: orthographicSize 5 on a 1024x768 screen gives 2*5*1.333 ≈ 13.33.
  /// </summary>
  private float screenWorldWidth;
  private Vector3 worldDelta;
  private Vector2 screenDelta;
  private Vector3 initLocalPos;
  private int flickMotionID;
  private bool isStatic;
  
  public Navigation()
  {
    isStatic = true;
  }
  
  public virtual void Start()
  {
    myCamera = transform.parent.gameObject.GetComponent<Camera>();
    screenWorldWidth = 2f * myCamera.orthographicSize * ((float) Screen.width / Screen.height);
  }
  
  public virtual void setLimits( Vector2 limits )
  {
    print( "Limits set to: " + limits );
    leftMaxPos = limits.y;
    rightMaxPos = limits.x;
    if (leftMaxPos > rightMaxPos)
      leftMaxPos = rightMaxPos;
  }
  
  public virtual void OnFingerDown( ArgumentTouch argumentTouch )
  {
    // Makes any running flick or settle coroutine exit on its next frame.
    flickMotionID++;
    GetComponent<Collider>().enabled = false;
    initTouchScreenPosition = argumentTouch.touch.position;
    initTouchWorldPosition = argumentTouch.touch.worldPosition;
    initTouchTime = Time.time;
    worldDelta = Vector3.zero;
    screenDelta = Vector2.zero;
    // Clamping first means the drag starts from inside the limits.
    snapBackInBounds();
    initLocalPos = transform.localPosition;
  }
  
  public virtual void OnFingerDrag( ArgumentTouch argumentTouch )
  {
    screenDelta = argumentTouch.touch.position - initTouchScreenPosition;
    // A 102 px drag on a 1024 px screen with a 13.33 wide view moves about 1.33 units.
    worldDelta.x = screenDelta.x / Screen.width * screenWorldWidth;
    Vector3 draggedPos = transform.localPosition;
    draggedPos.x = initLocalPos.x + worldDelta.x;
    transform.localPosition = draggedPos;
    if (screenDelta.x * screenDelta.x > 100f && isStatic)
    {
      transform.parent.gameObject.SendMessage( "changeTextureFilterMode", FilterMode.Bilinear );
      isStatic = false;
    }
    if (isOutOfBounds())
    {
      print( "is out of bounds" );
      Vector3 dampedPos = transform.localPosition;
      // Shows a third of the overshoot: with right bound 0 and raw x 3, (3 + 0) / 3 = 1. Since x
      // is rebuilt from initLocalPos on each drag, the damping does not compound.
      dampedPos.x = (transform.localPosition.x + 2f * Mathf.Clamp( transform.localPosition.x, leftMaxPos, rightMaxPos )) * 0.3333f;
      transform.localPosition = dampedPos;
    }
  }
  
  public virtual void OnFingerUp( ArgumentTouch argumentTouch )
  {
    GetComponent<Collider>().enabled = true;
    // A touch held over 0.3 s or moved over 2% of screen width (about 20 px on 1024) counts as a
    // drag; anything else is a tap.
    if (Time.time - initTouchTime > 0.3f || Mathf.Abs( screenDelta.x / Screen.width ) > 0.02f)
      if (!isOutOfBounds())
      StartCoroutine( flickMotion(argumentTouch.delta.x) );
      else
      StartCoroutine( settleInBoundsMotion() );
    else
      tappedItem( argumentTouch.touch.worldPosition );
  }
  
  public virtual IEnumerator flickMotion( float pixelSpeed )
  {
    flickMotionID++;
    int internalID = flickMotionID;
    pixelSpeed *= 20f;
    float worldSpeed = pixelSpeed / Screen.width * screenWorldWidth;
    float time = 0;
    float startValue = worldSpeed;
    float changeInValue = -startValue;
    float duration = 1f;
    if (changeInValue * changeInValue < 25)
    {
      time = duration;
      changeInValue = 0;
    }
    float initTime = Time.realtimeSinceStartup;
    float prevTime = 0;
    while (time <= duration && flickMotionID == internalID)
    {
      // Speed eases toward zero, and x advances by that speed times this frame's real elapsed
      // time.
      worldSpeed = QuadOut( time, startValue, changeInValue, duration );
      time = Time.realtimeSinceStartup - initTime;
      Vector3 flickPos = transform.localPosition;
      flickPos.x = transform.localPosition.x + (worldSpeed * (time - prevTime));
      transform.localPosition = flickPos;
      if (isOutOfBounds())
      {
        snapBackInBounds();
        break;
      }
      prevTime = time;
      yield return null;
    }
    // Only the latest motion restores the rest state, so a superseded coroutine leaves filtering
    // alone.
    if (flickMotionID == internalID)
    {
      isStatic = true;
      transform.parent.gameObject.SendMessage( "changeTextureFilterMode", FilterMode.Point );
    }
  }
  
  public virtual IEnumerator settleInBoundsMotion()
  {
    flickMotionID++;
    int internalID = flickMotionID;
    float time = 0;
    float startValue = transform.localPosition.x;
    float changeInValue = Mathf.Clamp( startValue, leftMaxPos, rightMaxPos ) - startValue;
    // Longer distances take longer: 5 units gives 0.2 + 0.1 = 0.3 s.
    float duration = 0.2f + (0.02f * Mathf.Abs( changeInValue ));
    float initTime = Time.realtimeSinceStartup;
    while (time < duration && flickMotionID == internalID)
    {
      Vector3 settlePos = transform.localPosition;
      settlePos.x = QuadOut( time, startValue, changeInValue, duration );
      transform.localPosition = settlePos;
      time = Time.realtimeSinceStartup - initTime;
      yield return null;
    }
    if (flickMotionID == internalID)
    {
      // The last frame can stop short, so x is clamped exactly onto the bound.
      snapBackInBounds();
      isStatic = true;
      transform.parent.gameObject.SendMessage( "changeTextureFilterMode", FilterMode.Point );
    }
  }
  
  public virtual void tappedItem( Vector3 worldPosition )
  {
    transform.parent.gameObject.SendMessage( "tappedItem", worldPosition.x );
  }
  
  public virtual void snapBackInBounds()
  {
    Vector3 clampedPos = transform.localPosition;
    clampedPos.x = Mathf.Clamp( transform.localPosition.x, leftMaxPos, rightMaxPos );
    transform.localPosition = clampedPos;
  }
  
  public virtual bool isOutOfBounds()
  {
    // Points exactly on a bound count as inside.
    return (((transform.localPosition.x <= rightMaxPos) ? ((transform.localPosition.x >= leftMaxPos) ? 0 : 1) : 1) != 0);
  }
  
  /// <summary>
  /// Quadratic ease-out: returns startValue at time 0, startValue + changeInValue at duration, and
  /// 75% of the change halfway.
  /// </summary>
  public virtual Vector3 QuadOut( float time, Vector3 startValue, Vector3 changeInValue, float duration )
  {
    time /= duration;
    return (((-changeInValue * time) * (time - 2)) + startValue);
  }
  
  public virtual float QuadOut( float time, float startValue, float changeInValue, float duration )
  {
    time /= duration;
    return (((-changeInValue * time) * (time - 2)) + startValue);
  }
}
