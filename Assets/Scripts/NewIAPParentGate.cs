/*
 * Shows a parental gate before an in-app purchase: the item's icon and an instruction to swipe in
 * a random direction with two fingers. Update turns single-finger touches into taps and starts a
 * swipe coroutine when a second finger lands. If both fingers swipe the asked direction,
 * IAPContentManager is asked to start the purchase, any IAPMenu is closed and the gate is
 * destroyed. A wrong swipe or a tap on the panel wobbles it, and a tap outside closes it.
 * trackingSwipeGestureID links taps and swipes, so touches that were part of a swipe are not taken
 * as taps.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[System.Serializable]
public class NewIAPParentGate : MonoBehaviour
{
  private Camera cam;
  public RectTransform panelRectTransform;
  public Image iconImage;
  public Text titleAndPriceTextField;
  public Text instructionTextField;
  public Image fade;
  public IAPElement iapItem;
  private GateInstructionType instructionType;
  [System.NonSerialized]
  public static int lastRoll;
  private float lastTrackingTime;
  private int trackingSwipeGestureID;
  private int touchID;
  private bool fingerStartedOverPanel;
  private int wobbleID;
  
  public virtual void Start()
  {
    cam = ObjectFinding.FindTopParent( transform ).gameObject.GetComponent<Camera>();
    rollInstruction();
    iconImage.sprite = (Sprite) Resources.Load( ("IAPThumbs/" + iapItem.iapName), typeof(Sprite) );
    // The icon is made fully opaque only when a sprite was found for the item.
    if (iconImage.sprite != null)
    {
      Color iconColor = iconImage.color;
      iconColor.a = 1f;
      iconImage.color = iconColor;
    }
    StartCoroutine( animateIn() );
  }
  
  public virtual void rollInstruction()
  {
    int roll;
    // Rerolls until the value differs from the static lastRoll, so consecutive gates never repeat
    // a direction. Since lastRoll starts at 0, the first gate never asks for a left swipe.
    // Range(0, 4) yields 0 to 3.
    for (roll = lastRoll; roll == lastRoll; roll = UnityEngine.Random.Range( 0, 4 ))
    {
    }
    lastRoll = roll;
    instructionTextField.text = "<b>" + Localization.GetLocalizedString("ParentsOnly") + "</b>\n<size=10> </size>\n";
    string swipeInstruction = null;
    switch (roll)
    {
      case 0:
        swipeInstruction = Localization.GetLocalizedString("BookshelfGateSwipeLeft");
        instructionType = GateInstructionType.Left;
        break;
      case 1:
        swipeInstruction = Localization.GetLocalizedString("BookshelfGateSwipeDown");
        instructionType = GateInstructionType.Down;
        break;
      case 2:
        swipeInstruction = Localization.GetLocalizedString("BookshelfGateSwipeRight");
        instructionType = GateInstructionType.Right;
        break;
      default:
        swipeInstruction = Localization.GetLocalizedString("BookshelfGateSwipeUp");
        instructionType = GateInstructionType.Up;
        break;
    }
    instructionTextField.text = instructionTextField.text + swipeInstruction;
  }
  
  public virtual void Update()
  {
    if (Input.touchCount == 1)
    {
      if (Input.GetTouch( 0 ).phase == TouchPhase.Began)
      {
        // Remembers the gesture count at touch start; if a swipe begins before this touch ends,
        // the IDs differ and the tap is ignored.
        touchID = trackingSwipeGestureID;
        fingerStartedOverPanel = RectTransformUtility.RectangleContainsScreenPoint( panelRectTransform, Input.GetTouch( 0 ).position, cam );
      }
      if (Input.GetTouch( 0 ).phase == TouchPhase.Ended && touchID == trackingSwipeGestureID)
      {
        // A tap counts only if it starts and ends on the same side of the panel edge; a touch that
        // crosses the edge does nothing.
        if (RectTransformUtility.RectangleContainsScreenPoint( panelRectTransform, Input.GetTouch( 0 ).position, cam ) && fingerStartedOverPanel)
          panelTapped();
        if (!RectTransformUtility.RectangleContainsScreenPoint( panelRectTransform, Input.GetTouch( 0 ).position, cam ) && !fingerStartedOverPanel)
          fadeTapped();
      }
    }
    if (Input.touchCount == 2)
    {
      // Tracking starts only on the frame one of the two touches begins, not on every frame with
      // two touches.
      if (Input.GetTouch( 0 ).phase != TouchPhase.Began && (Input.GetTouch( 1 ).phase != TouchPhase.Began))
        return;
      StartCoroutine( trackSwipeGesture() );
    }
  }
  
  public virtual void panelTapped()
  {
    print( "Panel tapped" );
    StartCoroutine( wobbleDialogue() );
  }
  
  public virtual void fadeTapped()
  {
    print( "FadeTapped" );
    Destroy( gameObject );
  }
  
  public virtual IEnumerator trackSwipeGesture()
  {
    trackingSwipeGestureID++;
    Vector2 delta1 = Vector2.zero;
    Vector2 delta2 = Vector2.zero;
    Vector2 touch1InitPosition = Input.GetTouch( 0 ).position;
    Vector2 touch2InitPosition = Input.GetTouch( 1 ).position;
    while (Input.touchCount == 2)
    {
      lastTrackingTime = Time.time;
      delta1 = Input.GetTouch( 0 ).position - touch1InitPosition;
      delta2 = Input.GetTouch( 1 ).position - touch2InitPosition;
      yield return null;
    }
    GateInstructionType performedSwipeGesture1 = evaluateGesture( delta1 );
    GateInstructionType performedSwipeGesture2 = evaluateGesture( delta2 );
    // The result is applied only after every finger has lifted.
    while (Input.touchCount > 0)
    {
      lastTrackingTime = Time.time;
      yield return null;
    }
    // Both fingers must agree with each other and with the instruction; rollInstruction never sets
    // Invalid, so an Invalid swipe always fails.
    if (performedSwipeGesture1 == performedSwipeGesture2 && performedSwipeGesture1 == instructionType)
      gatePassedSuccessfully();
    else
      StartCoroutine( wobbleDialogue() );
  }
  
  public virtual IEnumerator trackMouseGesture()
  {
    trackingSwipeGestureID++;
    Vector2 delta = Vector2.zero;
    Vector2 mouseInitPosition = (Vector2) Input.mousePosition;
    // Mouse equivalent of the swipe: the left and right buttons must both be held, and a single
    // pointer delta is judged.
    while (Input.GetMouseButton( 0 ) && Input.GetMouseButton( 1 ))
    {
      lastTrackingTime = Time.time;
      delta = (Vector2) (Input.mousePosition - ((Vector3) mouseInitPosition));
      yield return null;
    }
    GateInstructionType performedMouseGesture = evaluateGesture( delta );
    while (Input.GetMouseButton( 0 ) || Input.GetMouseButton( 1 ))
    {
      lastTrackingTime = Time.time;
      yield return null;
    }
    print( "Required: " + instructionType + ", Performed: " + performedMouseGesture + " (delta: " + delta + ")" );
    if (performedMouseGesture == instructionType)
      gatePassedSuccessfully();
    else
      StartCoroutine( wobbleDialogue() );
  }
  
  public virtual GateInstructionType evaluateGesture( Vector2 delta )
  {
    // An axis wins only if it is more than three times the other, and it must travel at least 20%
    // of screen height. On a 768 px tall screen, (200, 50) is Right since 200 > 150 and 200 >=
    // 153.6; (100, 100) is Invalid.
    if (Mathf.Abs( delta.x ) <= Mathf.Abs( delta.y * 3f ))
      if (Mathf.Abs( delta.y ) <= Mathf.Abs( delta.x * 3f ))
        return GateInstructionType.Invalid;
      else
        return ((Mathf.Abs( delta.y ) >= (((float) Screen.height) * 0.2f) ? ((delta.y >= 0) ? GateInstructionType.Up : GateInstructionType.Down) : GateInstructionType.Invalid));
    else
      return ((Mathf.Abs( delta.x ) >= (((float) Screen.height) * 0.2f) ? ((delta.x >= 0) ? GateInstructionType.Right : GateInstructionType.Left) : GateInstructionType.Invalid));
  }
  
  public virtual void gatePassedSuccessfully()
  {
    print( "Successfull!!!!!" );
    GameObject iapContentManagerGO = GameObject.Find( "IAPContentManager" );
    if (iapContentManagerGO != null)
      iapContentManagerGO.SendMessage( "initiatePurchaseProcess", iapItem );
    // Closes the purchase menu behind the gate, if one exists.
    IAPMenu iapMenu = (IAPMenu) FindObjectOfType( typeof(IAPMenu) );
    if (iapMenu != null)
      iapMenu.fadeTapped();
    Destroy( gameObject );
  }
  
  public virtual IEnumerator wobbleDialogue()
  {
    wobbleID++;
    int internalID = wobbleID;
    float time = 0;
    float amount = 6f;
    float startValue = amount;
    float duration = 0.75f;
    float initTime = Time.realtimeSinceStartup;
    // A newer wobble bumps wobbleID and ends this one; only the latest resets x to 0.
    while (time < duration && wobbleID == internalID)
    {
      amount = Tween.Linear( time, startValue, -startValue, duration );
      Vector2 wobblePos = panelRectTransform.anchoredPosition;
      // Sideways shake at 40 radians per second, scaled by an amplitude that Tween.Linear receives
      // as start 6 and change -6 over 0.75 s.
      wobblePos.x = Mathf.Sin( time * 40f ) * amount;
      panelRectTransform.anchoredPosition = wobblePos;
      time = Time.realtimeSinceStartup - initTime;
      yield return null;
    }
    if (wobbleID == internalID)
    {
      Vector2 restPos = panelRectTransform.anchoredPosition;
      restPos.x = 0f;
      panelRectTransform.anchoredPosition = restPos;
    }
  }
  
  /// <summary>
  /// Scales the panel from 0.75 to full size over 0.3 s, then sets exactly one because the last
  /// frame may end before duration.
  /// </summary>
  public virtual IEnumerator animateIn()
  {
    float time = 0;
    float initTime = Time.realtimeSinceStartup;
    Vector3 startScale = Vector3.one * 0.75f;
    Vector3 changeInScale = Vector3.one - startScale;
    float duration = 0.3f;
    while (time < duration)
    {
      panelRectTransform.localScale = Tween.BackOut( time, startScale, changeInScale, duration );
      time = Time.realtimeSinceStartup - initTime;
      yield return null;
    }
    panelRectTransform.localScale = Vector3.one;
  }
}
