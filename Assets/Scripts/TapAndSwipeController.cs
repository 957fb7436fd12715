/*
 * Routes each frame's touch and mouse input to scene objects and GUI buttons through SendMessage.
 * Update first gives touches on a GUITexture button tagged with buttonTagName to that button. It
 * then raycasts the remaining touches from the attached camera, so the hit object gets
 * OnFingerDown, OnFingerDrag, OnFingerOver, OnFingerOverPassed and OnFingerUp with a reused
 * ArgumentTouch. When every dragged object is null or listed in touchGestureExceptions, this
 * GameObject also receives TouchGestureStart, TouchGestureDragging and TouchGestureEnd. Per-finger
 * state lives in parallel arrays indexed by fingerId and created in Start. The mouse follows a
 * single-slot path that shares tappedButtons[0].
 */
using UnityEngine;
using System.Collections;
using UnityScript.Lang;

[System.Serializable]
public class TapAndSwipeController : MonoBehaviour {
	/// <summary>
/// Script allows GameObject to detect touches
/// SendMessage() to GameObject on different touchphase
/// Also, supports Touch Gestures using SendMessage()
///    
///    - Raycsasts.
///    - Supports default multi-touches (3).
///    - It has three different type of calls:
///        1. OnFingerDown()
///        2. OnFingerDrag()
///        3. OnFingerUp()
/// </summary>

	public int supportedTouches = 3;
	/// <summary>
	/// Last Touch copied for each fingerId, read by the scene pass and by calculateSmoothDelta.
	/// </summary>
	private Touch[] touches;
	/// <summary>
	/// True from a finger's first unowned frame until Ended or Canceled; its coroutine loop stops
	/// once this turns false.
	/// </summary>
	private bool[] activeTouches;
	/// <summary>
	/// Object hit when each finger began; it receives drag and up messages until the finger ends or
	/// enableInput clears it.
	/// </summary>
	private GameObject[] draggedGOs;
	/// <summary>
	/// Button held by each finger; while non-null that finger skips the scene raycast pass. Slot 0
	/// is also used by the mouse.
	/// </summary>
	private GameObject[] tappedButtons;
	/// <summary>
	/// Last object, other than the dragged one, that each finger moved over; it gets
	/// OnFingerOverPassed when the finger leaves it.
	/// </summary>
	private GameObject[] fingerOverGOs;
	private Vector2[] fingerDeltaPositions;
	private ArgumentTouch[] argumentTouches;
	/// <summary>
	/// Loop counter shared as a field by the loops in Update.
	/// </summary>
	private int i;
	public string buttonTagName = "Button";
	/// <summary>
	/// Objects that, even while dragged, still let gesture messages reach this GameObject.
	/// </summary>
	public GameObject[] touchGestureExceptions;
	public GameObject exitConfirmDialogue;
	
	/// <summary>
	/// Static, so one flag covers every instance of this controller.
	/// </summary>
	public static bool inputEnabled = true;
	
	//For Mouse
	private ArgumentTouch mouseArgumentTouch;
	/// <summary>
	/// Set when Fire1 goes down with no touches; while true, both touch passes are skipped.
	/// </summary>
	private bool mouseControl;
	private GameObject mouseDragGO;
	private GameObject mouseOverGO;
	private Camera cam;
	private RaycastHit hit;
	private RaycastHit mouseHit;
	private Ray mouseRay;
	public HintsEngine hintEngineScript;
	/// <summary>
	/// Set when a button finger ends this frame so the scene pass does not also send
	/// TouchGestureEnd; Update clears it at the end of every frame.
	/// </summary>
	private bool setTappedButtonToNull;

	
	/// <summary>
	/// Arrays must exist before Update runs; fingerId values of supportedTouches or more are
	/// ignored everywhere.
	/// </summary>
	public virtual void  Start (){
		cam = GetComponent<Camera>();
		
		touches = new Touch[supportedTouches];
		activeTouches = new bool[supportedTouches];
		draggedGOs = new GameObject[supportedTouches];
		fingerOverGOs = new GameObject[supportedTouches];
		tappedButtons = new GameObject[supportedTouches];
		fingerDeltaPositions = new Vector2[supportedTouches];
		argumentTouches = new ArgumentTouch[supportedTouches];

		mouseArgumentTouch = new ArgumentTouch();
		mouseArgumentTouch.touch = new ArtificialTouch();
		for (int i = 0; i < supportedTouches; i++) {
			argumentTouches [i] = new ArgumentTouch();
			argumentTouches [i].touch = new ArtificialTouch();
		}
		
		// A camera tagged UIDialogueCamera hit-tests a different set of buttons.
		if (gameObject.tag == "UIDialogueCamera")
			buttonTagName = "UIDialogueButton";
	}

	/// <summary>
	/// Every 0.05 seconds, stores the change in position since the last sample scaled by
	/// Time.deltaTime * 20; for example, 10 pixels at deltaTime 0.016 gives 10 * 0.32 = 3.2. The
	/// last value stays in place after the finger lifts.
	/// </summary>
	public virtual IEnumerator calculateSmoothDelta ( int n  ){
		Vector2 prevTouchPosition = touches[n].position;
		
		while ( activeTouches[n] ){
			fingerDeltaPositions[n] = touches[n].position - prevTouchPosition;
			fingerDeltaPositions[n] = fingerDeltaPositions[n] * ( Time.deltaTime * 20 );
			
			prevTouchPosition = touches[n].position;
			
			yield return new WaitForSeconds(0.05f);
		}
	}

	/// <summary>
	/// Same sampling for the mouse, writing straight into mouseArgumentTouch.delta; it stops once
	/// mouseControl is false or any touch appears.
	/// </summary>
	public virtual IEnumerator calculateMouseDelta (  ){
		Vector2 prevMousePosition = mouseArgumentTouch.touch.position;
		
		while ( mouseControl && Input.touchCount == 0  ){
			mouseArgumentTouch.delta = mouseArgumentTouch.touch.position - prevMousePosition;
			mouseArgumentTouch.delta = mouseArgumentTouch.delta * ( Time.deltaTime * 20 );
			
			prevMousePosition = mouseArgumentTouch.touch.position;
			
			yield return new WaitForSeconds(0.05f);
		}
	}

	/// <summary>
	/// Besides setting the flag, tells every dragged object inputDisabled and drops it, so those
	/// objects later get no OnFingerUp.
	/// </summary>
	public virtual void  enableInput ( bool b  ){
		inputEnabled = b;
		
		for ( int i= 0;i < draggedGOs.Length;i++ ){
			if ( draggedGOs[i]!= null ){
				draggedGOs[i].SendMessage("inputDisabled");
				draggedGOs[i] = null;
			}
		}

		
		print("Input Enabled: "+inputEnabled);
	}

	/// <summary>
	/// This function checks if all the tappedbutton elements are null.
	/// </summary>
	/// <returns>
	/// The tapped button null.
	/// </returns>
	public virtual bool AllTappedButtonsNull (){
		// Returns false at the first held button and true when every slot is empty.
		for(int i = 0; i < tappedButtons.Length; i++ ){
			if (tappedButtons[i] != null){
				return false;
			}
		}
		return true;
	}
	
	public virtual void  Update (){
		if (inputEnabled) {
			int id;
			if (Input.GetKeyDown(KeyCode.Escape) && exitConfirmDialogue != null)
				exitConfirmDialogue.SetActive(true);
			
			// First pass, for buttons only.
			if ( !mouseControl ) {
				for ( i = 0;i< Input.touchCount; i++ ){
					id = Input.GetTouch(i).fingerId;
					if ( id < supportedTouches ) {
						if ( Input.GetTouch(i).phase == TouchPhase.Began ){
							// A new finger takes the frontmost button under it, or null.
							tappedButtons[id] = tappedOnButton(i);
							if ( tappedButtons[id]!= null )
								tappedButtons[id].SendMessage("OnFingerDown");
						}
						if ( tappedButtons[id] != null ){
							if ( Input.GetTouch(i).phase == TouchPhase.Moved || Input.GetTouch(i).phase == TouchPhase.Stationary )
								tappedButtons[id].SendMessage("OnFingerDrag");
							
							if ( Input.GetTouch(i).phase == TouchPhase.Ended ) {
								tappedButtons[id].SendMessage("OnFingerUp");
								// OnFingerUpAsButton is sent only if the finger is still over the
								// button's GUITexture when it lifts.
								if(tappedButtons[id].GetComponent<GUITexture>().HitTest(Input.GetTouch(i).position) )
									tappedButtons[id].SendMessage("OnFingerUpAsButton");
								setTappedButtonToNull = true;
								// The slot is freed before the scene pass, so that pass sees this
								// ended touch in the same frame; the flag keeps it from ending a
								// gesture.
								tappedButtons[id] = null;
							}
						}
					}
				}
			}
			
			if ( Input.touchCount > 0 && !mouseControl ){
				for ( i = 0;i < Input.touchCount; i++ ){
					id = Input.GetTouch(i).fingerId;
					// Second pass, for fingers no button owns.
					if ( id < supportedTouches && tappedButtons[id] == null ) {
						touches[id] = Input.GetTouch(i);
						activeTouches[id] = true;
						// One smoothing coroutine starts per finger, on Began.
						if (Input.GetTouch(i).phase == TouchPhase.Began)
							StartCoroutine( calculateSmoothDelta(id) );
						
						if (Input.GetTouch(i).phase == TouchPhase.Ended || Input.GetTouch(i).phase == TouchPhase.Canceled) {
							activeTouches[id] = false;
							
							// Copies the ending touch into the reused ArgumentTouch before
							// receivers read it.
							argumentTouches[id].touch.deltaPosition = Input.GetTouch(i).deltaPosition;
							argumentTouches[id].touch.fingerId = Input.GetTouch(i).fingerId;
							argumentTouches[id].touch.phase = Input.GetTouch(i).phase;
							argumentTouches[id].touch.position = Input.GetTouch(i).position;
							
							if ( draggedGOs[id] != null ) {
								draggedGOs[id].SendMessage("OnFingerUp", argumentTouches[id]);
								if (hintEngineScript != null)
									hintEngineScript.goTapped(null);
								Ray ray = cam.ScreenPointToRay(Input.GetTouch(i).position);
								// Only an Ended touch, not Canceled, that lifts over the same
								// object it started on counts as a button-style release.
								if ( Input.GetTouch(i).phase == TouchPhase.Ended && Physics.Raycast(ray, out hit) && hit.transform.gameObject == draggedGOs[id] )
									draggedGOs[id].SendMessage("OnFingerUpAsButton", argumentTouches[id],SendMessageOptions.DontRequireReceiver);
							}
							
							// draggedGOs[id] is still set here, so a finger dragging a
							// non-exception object sends no gesture end.
							if ( isEveryDraggedGONullOrException() && !setTappedButtonToNull ){
								Debug.LogWarning("TouchGestureEnd sent!");
								gameObject.SendMessage("TouchGestureEnd", argumentTouches[id]);
							}
							
							if ( fingerOverGOs[id]!= null ) {
								// Passes the last smoothed delta to the object the finger was over
								// when it lifted.
								argumentTouches[id].delta = fingerDeltaPositions[id];
								fingerOverGOs[id].SendMessage("OnFingerOverPassed", argumentTouches[id],SendMessageOptions.DontRequireReceiver);
							}
							
							draggedGOs[id] = null;
						}
					}
				}
				
				// Third pass, over every slot, for fingers still active this frame.
				for ( i = 0;i < supportedTouches; i++ ){
					if ( activeTouches[i] )
					{
						argumentTouches[i].touch.deltaPosition = touches[i].deltaPosition;
						argumentTouches[i].touch.fingerId = touches[i].fingerId;
						argumentTouches[i].touch.phase = touches[i].phase;
						argumentTouches[i].touch.position = touches[i].position;
						argumentTouches[i].delta = fingerDeltaPositions[i];
						Ray ray = cam.ScreenPointToRay(touches[i].position);
						if ( Physics.Raycast(ray, out hit) ) {
							GameObject go = hit.transform.gameObject;
							// On Began, the hit object becomes the dragged object, and
							// InterruptTouchGesture goes out before deciding whether a new gesture
							// starts.
							if ( touches[i].phase == TouchPhase.Began ){
								argumentTouches[i].touch.worldPosition = hit.point;
								go.SendMessage("OnFingerDown", argumentTouches[i]);
								if (hintEngineScript != null)
									hintEngineScript.goTapped(go);
								draggedGOs[i] = go;
								gameObject.SendMessage("InterruptTouchGesture");
								
								if ( isEveryDraggedGONullOrException()){
									Debug.LogWarning("TouchGestureStart Sent!");
									gameObject.SendMessage("TouchGestureStart", argumentTouches[i] );
								}
							}
							else
							{
								// Hover messages skip the dragged object; when the hovered object
								// changes, the previous one is told it was passed.
								if ( go != draggedGOs[i] ){
									argumentTouches[i].touch.worldPosition = hit.point;
									go.SendMessage("OnFingerOver", argumentTouches[i], SendMessageOptions.DontRequireReceiver );
									if ( fingerOverGOs[i] != go ){
										if ( fingerOverGOs[i] != null )
											fingerOverGOs[i].SendMessage("OnFingerOverPassed", argumentTouches[i],SendMessageOptions.DontRequireReceiver);
										
										fingerOverGOs[i] = go;
									}
								}
							}
						}
						else
						{
							// A finger that begins over nothing drags no object, so it can start a
							// gesture.
							if ( touches[i].phase == TouchPhase.Began ){
								draggedGOs[i] = null;
								gameObject.SendMessage("InterruptTouchGesture");
								
								if ( isEveryDraggedGONullOrException()){
									Debug.LogWarning("TouchGestureStart Sent!");
									gameObject.SendMessage("TouchGestureStart", argumentTouches[i], SendMessageOptions.DontRequireReceiver );
								}
							}
							
							if ( fingerOverGOs[i]!= null ){
								fingerOverGOs[i].SendMessage("OnFingerOverPassed", argumentTouches[i],SendMessageOptions.DontRequireReceiver);
								fingerOverGOs[i] = null;
							}
						}
						
						if( draggedGOs[i] != null )
							draggedGOs[i].SendMessage("OnFingerDrag", argumentTouches[i],SendMessageOptions.DontRequireReceiver );
						
						// Sent once per active finger each frame, so two free fingers send it
						// twice.
						if ( isEveryDraggedGONullOrException() )gameObject.SendMessage("TouchGestureDragging", argumentTouches[i]);
					}
					else
						argumentTouches[i].touch.phase = TouchPhase.Ended;
				}
			}
			
			// Mouse press is accepted only with no touches; fingerId 10000 marks mouse input in
			// the ArgumentTouch.
			if ( Input.GetButtonDown("Fire1") && Input.touchCount == 0) {
				mouseControl = true;
				mouseArgumentTouch.touch.deltaPosition.x = Input.GetAxis("Mouse X");
				mouseArgumentTouch.touch.deltaPosition.y = Input.GetAxis("Mouse Y");
				mouseArgumentTouch.touch.fingerId = 10000;
				mouseArgumentTouch.touch.phase = TouchPhase.Began;
				mouseArgumentTouch.touch.position = Input.mousePosition;
				StartCoroutine(calculateMouseDelta());
				
				// Buttons take the click before any scene raycast.
				tappedButtons[0] = clickedOnButton();
				if (tappedButtons[0]!= null)
					tappedButtons[0].SendMessage("OnFingerDown");
				
				else{
					mouseRay = cam.ScreenPointToRay(Input.mousePosition);
					if ( Physics.Raycast(mouseRay, out hit) ){
						mouseArgumentTouch.touch.worldPosition = hit.point;
						mouseDragGO = hit.transform.gameObject;
						mouseDragGO.SendMessage("OnFingerDown",mouseArgumentTouch);
						if (hintEngineScript != null)
							hintEngineScript.goTapped(mouseDragGO);
						// A mouse press starts a gesture only when it hits an exception object or
						// nothing.
						if (isObjectException(mouseDragGO))
							gameObject.SendMessage("TouchGestureStart",mouseArgumentTouch);
					}
					else
						gameObject.SendMessage("TouchGestureStart",mouseArgumentTouch);
				}
			}
			
			if ( Input.GetButton("Fire1") && mouseControl )
			{
				mouseArgumentTouch.touch.deltaPosition.x = Input.GetAxis("Mouse X");
				mouseArgumentTouch.touch.deltaPosition.y = Input.GetAxis("Mouse Y");
				mouseArgumentTouch.touch.fingerId = 10000;
				// GetButtonDown is also true on the press frame, so the first held frame reports
				// Began.
				if (Input.GetButtonDown("Fire1"))
					mouseArgumentTouch.touch.phase = TouchPhase.Began;
				else
					mouseArgumentTouch.touch.phase = TouchPhase.Moved;
				
				mouseArgumentTouch.touch.position = Input.mousePosition;
				if ( tappedButtons[0] != null) {
					tappedButtons[0].SendMessage("OnFingerDrag",SendMessageOptions.DontRequireReceiver);
				} else
				if ( mouseDragGO != null ) {
					mouseDragGO.SendMessage("OnFingerDrag", mouseArgumentTouch, SendMessageOptions.DontRequireReceiver );
					if ( isObjectException(mouseDragGO))gameObject.SendMessage("TouchGestureDragging", mouseArgumentTouch);
				} else
					gameObject.SendMessage("TouchGestureDragging", mouseArgumentTouch, SendMessageOptions.DontRequireReceiver );
				
				// Hover tracking mirrors the touch pass, using mouseOverGO.
				mouseRay = cam.ScreenPointToRay(Input.mousePosition);
				if ( Physics.Raycast(mouseRay, out hit) ){
					GameObject go = hit.transform.gameObject;
					if ( go != mouseDragGO ){
						mouseArgumentTouch.touch.worldPosition = hit.point;
						go.SendMessage("OnFingerOver", mouseArgumentTouch,SendMessageOptions.DontRequireReceiver);
						if ( mouseOverGO != go ){
							if ( mouseOverGO != null )
								mouseOverGO.SendMessage("OnFingerOverPassed", mouseArgumentTouch,SendMessageOptions.DontRequireReceiver);
							
							mouseOverGO = go;
						} 
					}
				}
				else if ( mouseOverGO != null ) {
					mouseOverGO.SendMessage("OnFingerOverPassed", mouseArgumentTouch,SendMessageOptions.DontRequireReceiver);
					mouseOverGO = null;
				}
			}
			
			// On release, messages mirror the touch end, with fingerId 10000.
			if ( Input.GetButtonUp("Fire1")&& mouseControl )
			{
				mouseArgumentTouch.touch.deltaPosition.x = Input.GetAxis("Mouse X");
				mouseArgumentTouch.touch.deltaPosition.y = Input.GetAxis("Mouse Y");
				mouseArgumentTouch.touch.fingerId = 10000;
				mouseArgumentTouch.touch.phase = TouchPhase.Ended;
				mouseArgumentTouch.touch.position = Input.mousePosition;
				if ( tappedButtons[0]!= null ) {
					tappedButtons[0].SendMessage("OnFingerUp", mouseArgumentTouch);
					if(tappedButtons[0].GetComponent<GUITexture>().HitTest(Input.mousePosition) )
						tappedButtons[0].SendMessage("OnFingerUpAsButton");
				}
				else
				{
					if ( mouseDragGO != null) {
						mouseDragGO.SendMessage("OnFingerUp",mouseArgumentTouch, SendMessageOptions.DontRequireReceiver);
						if( hintEngineScript != null)
							hintEngineScript.goTapped(null);
						Ray ray = cam.ScreenPointToRay(Input.mousePosition);
						if ( Physics.Raycast(ray, out hit) && hit.transform.gameObject == mouseDragGO)
							mouseDragGO.SendMessage("OnFingerUpAsButton", mouseArgumentTouch, SendMessageOptions.DontRequireReceiver);
						
						if (isObjectException(mouseDragGO))gameObject.SendMessage("TouchGestureEnd", mouseArgumentTouch);
					} else{
						gameObject.SendMessage("TouchGestureEnd", mouseArgumentTouch);
					}
					// The hovered object is told it was passed only when no button held the click.
					if ( mouseOverGO != null ) mouseOverGO.SendMessage("OnFingerOverPassed",mouseArgumentTouch,SendMessageOptions.DontRequireReceiver);
				}
				// Clearing mouseControl also ends calculateMouseDelta at its next sample.
				mouseDragGO = null;
				mouseOverGO = null;
				mouseControl = false;
			}
		}
		setTappedButtonToNull = false;
	}

	/// <summary>
	/// Finds every object with buttonTagName on each call and, among those whose GUITexture
	/// contains the touch, keeps the one with the largest z; ties keep the first found. Returns
	/// null when none match.
	/// </summary>
	public virtual GameObject tappedOnButton ( int touchIndex  ){
		GameObject retObj = null;
		GameObject[] buttons = GameObject.FindGameObjectsWithTag(buttonTagName);
		foreach (GameObject button in buttons){
		if( button.GetComponent<GUITexture>().HitTest(Input.GetTouch(touchIndex).position) ){
				if (retObj!= null) {
					if (button.transform.position.z > retObj.transform.position.z)
						retObj = button;
				} else
					retObj = button;
			}
		}
		return retObj; 
	}

	/// <summary>
	/// Same search as tappedOnButton, using the mouse position.
	/// </summary>
	public virtual GameObject clickedOnButton (  ){
		GameObject retObj = null;
		GameObject[] buttons = GameObject.FindGameObjectsWithTag(buttonTagName);
		foreach (GameObject button in buttons){
		if( button.GetComponent<GUITexture>().HitTest(Input.mousePosition) ){
				if (retObj != null) {
					if (button.transform.position.z > retObj.transform.position.z)
						retObj = button;
				} else
					retObj = button;
			}
		}
		return retObj; 
	}

	/// <summary>
	/// True when each slot is null or an exception, including when all slots are empty.
	/// </summary>
	public virtual bool isEveryDraggedGONullOrException (){
		for ( int i = 0; i< draggedGOs.Length;i++ ){
			if ( draggedGOs[i] != null ) {
				if (!isObjectException(draggedGOs[i]))
					return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Compares the object against each exception in turn.
	/// </summary>
	public virtual bool isObjectException ( GameObject go  ){
		foreach ( GameObject ex in touchGestureExceptions ){
			if ( go == ex)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Adds the object only if it is absent, growing the array through a UnityScript Array and
	/// converting it back to GameObject[].
	/// </summary>
	public virtual void  addGOToTouchGestureExceptions ( GameObject go  ){
		foreach ( GameObject ex in touchGestureExceptions ){
			if ( go == ex)
				return;
		}
		
		Array gos = new Array();
		gos = touchGestureExceptions;
		gos.Push(go);
		touchGestureExceptions = gos.ToBuiltin( typeof(GameObject) ) as GameObject[];
	}

	public virtual void Main (){}
}
