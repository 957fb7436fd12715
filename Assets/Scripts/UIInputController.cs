using System.Runtime.InteropServices;
using System.Collections;
using System;
using UnityEngine;
[Serializable]
public class UIInputController : MonoBehaviour
{
	/// <summary>
	/// All per-finger arrays use this size. Touches whose fingerId is this value or higher are
	/// ignored.
	/// </summary>
	public int supportedTouches = 3;
	public bool readGuiButtons = false;
	public string buttonTagName = string.Empty;

	GameObject tappedButton;

	Touch[] touches;
	bool[] activeTouches;

	GameObject[] draggedGOs;
	GameObject[] fingerOverGOs;
	Vector2[] fingerDeltaPositions;
	ArgumentTouch[] argumentTouches;
	int i;

	int layerMask;//For raycasting only ui objects

	ArgumentTouch mouseArgumentTouch;
	bool mouseControl = false;

	GameObject mouseDragGO;
	GameObject mouseOverGO;

	RaycastHit hit;
	RaycastHit mouseHit;

	Ray mouseRay;	// mouse ray

	Camera cam;

	// Use this for initialization
	public virtual IEnumerator Start ()
	{

		cam = GetComponent<Camera>();

		touches = new Touch[supportedTouches];
		activeTouches = new bool[supportedTouches];
		draggedGOs = new GameObject[supportedTouches];
		fingerOverGOs = new GameObject[supportedTouches];
		fingerDeltaPositions = new Vector2[supportedTouches];


		argumentTouches = new ArgumentTouch[supportedTouches];

		//Generación de UIArgumentTouches, que son parámetros para enviar en los métodos
		//de los GameObjects de interfaz puedan utilizar intercambiablemente tanto el ratón como los toques en tablets.
		//Este ratón jamás será usado en dispositivos real, en los que sólo se podrán soportar touches
		mouseArgumentTouch = new ArgumentTouch();		
		mouseArgumentTouch.touch = new ArtificialTouch();

		for(int i=0;i<supportedTouches;i++){
			argumentTouches[i] = new ArgumentTouch();
			argumentTouches[i].touch = new ArtificialTouch();
		}


		// Button lookup needs a tag, so GUI button reading is turned off without one.
		if(buttonTagName==string.Empty && readGuiButtons==true){
			readGuiButtons=false;
			Debug.LogError("You have to specify tag of buttons you want this script to interact with (In the editor, on this GameObject, on this 'UIInputController' script Component)");
		}

		//Hay que preparar la detección de raycast para que sólo raycastee los elementos ui, para ello, se debe definr el layer de raycastear correcto
		//Se ha creado una layer llamado UIDialogues que es el encargado de los interfaces UI.
		int indexOfUILayer=LayerMask.NameToLayer("UIDialogues");

		//DEBUG
		if(indexOfUILayer==-1)
			Debug.LogError("Layer 'UIDialogues' doesn't exist. You need to add 'UIDialogues' layer in editor");
		else{

			//Modificamos los GameObjects que intervendrán en el Raycast de interfaz de usuario en busca de colisiones de preferencia, para pasar a tener
			//la capa respectiva
			Component[] allChildren=(gameObject.GetComponentsInChildren(typeof(Transform)));

			// Every child goes on the UI layer, so the layerMask raycasts hit them and this camera
			// renders only that layer.
			foreach(Transform c in allChildren)
				c.gameObject.layer=indexOfUILayer;

			layerMask = 1 << indexOfUILayer;//Máscara con la única capa que interviene
			cam.cullingMask = layerMask;//Activamos el rendering de la cámara sobre la capa indicada

		}

		// Waits a frame before disabling the main camera's input. OnDestroy turns it back on.
		yield return null;
		Camera.main.SendMessage("enableInput",false);

	}

	public virtual void OnDestroy(){//Al destruirse la interfaz de usuario, se tiene que activar el input del juego
		if(Camera.main!=null)
			Camera.main.SendMessage("enableInput",true);
	}

	public virtual IEnumerator calculateSmoothDelta (int n) {
		
		// The delta is taken over windows of at least 0.05s and scaled by 20 × the last frame
		// time, which is floored at 0.0167s. At 60 fps the factor is about 0.33.
		Vector2 prevTouchPosition=touches[n].position;
		float deltaTime=0.0167f;
		float prevTime=0;
		float initTime=Time.realtimeSinceStartup;
		
		// Update clears activeTouches on Ended or Canceled, which ends this coroutine.
		while(activeTouches[n]){
			fingerDeltaPositions[n] = touches[n].position-prevTouchPosition;
			fingerDeltaPositions[n]=fingerDeltaPositions[n]*(deltaTime*20);
			prevTouchPosition = touches[n].position;
			
			
			
			prevTime=Time.realtimeSinceStartup-0.0167f;
			while((Time.realtimeSinceStartup-initTime)<0.05f){
				deltaTime=Time.realtimeSinceStartup-prevTime;
				if(deltaTime<0.0167f)
					deltaTime=0.0167f;
				prevTime=Time.realtimeSinceStartup;
				yield return null;
			}
			initTime=Time.realtimeSinceStartup;
		}
		
		
		
	}	
	
	
	public virtual IEnumerator calculateMouseDelta(){
		
		Vector2 prevMousePosition= mouseArgumentTouch.touch.position;
		float deltaTime=0.0167f;
		float prevTime=0;
		float initTime=Time.realtimeSinceStartup;
		
		// This stops when the mouse button is released or a real touch appears.
		while(mouseControl && Input.touchCount==0){
			mouseArgumentTouch.delta = mouseArgumentTouch.touch.position - prevMousePosition;
			mouseArgumentTouch.delta=mouseArgumentTouch.delta*(deltaTime*20);
			prevMousePosition = mouseArgumentTouch.touch.position;
			
			
			prevTime=Time.realtimeSinceStartup-0.0167f;
			while((Time.realtimeSinceStartup-initTime)<0.05f){
				deltaTime=Time.realtimeSinceStartup-prevTime;
				if(deltaTime<0.0167f)
					deltaTime=0.0167f;
				prevTime=Time.realtimeSinceStartup;
				yield return null;
			}
			initTime=Time.realtimeSinceStartup;
		}
		
		
		
	}	

	public virtual void Update ()
	{
		// GUI buttons are tracked only for a single touch and never during mouse control.
		if(readGuiButtons && Input.touchCount==1 && mouseControl==false){//Interacción con botones del GUI del juego
			
			if(Input.GetTouch(0).phase==TouchPhase.Began ){
				tappedButton = tappedOnButton();
				if(tappedButton!=null)
					tappedButton.SendMessage("OnFingerDown");
			}
				

			if(tappedButton!=null){
				if(Input.GetTouch(0).phase==TouchPhase.Moved || Input.GetTouch(0).phase==TouchPhase.Stationary)
					tappedButton.SendMessage("OnFingerDrag");
				if(Input.GetTouch(0).phase==TouchPhase.Ended || Input.GetTouch(0).phase==TouchPhase.Canceled){
					tappedButton.SendMessage("OnFingerUp");
					// OnFingerUpAsButton fires only if the touch is released still over the same
					// button's GUITexture.
					if(tappedButton.GetComponent<GUITexture>().HitTest(Input.GetTouch(0).position))
						tappedButton.SendMessage("OnFingerUpAsButton");
					tappedButton=null;

				}



			}
		}

		// 3D objects get touch events only while no GUI button is held and the mouse is not in
		// use.
		if(Input.touchCount>0 && tappedButton==null && mouseControl==false){ //Interacción con elementos 3D mediante raycast

			//Procesamiento de fingers 
			for(i=0;i<Input.touchCount;i++){
			
				//We take the id of the considered touch
				int fingerId = Input.GetTouch(i).fingerId;
			
				//We of course obtain the right id index as we are storing the touch info in a vector according to the id
				if(fingerId<supportedTouches){
				
					// fingerId is used directly as the array index, which is why it must be below
					// supportedTouches.
					touches[fingerId] = Input.GetTouch(i);
					activeTouches[fingerId] = true;
				
					// Each new touch starts its own smoothing coroutine.
					if(Input.GetTouch(i).phase == TouchPhase.Began)
						StartCoroutine(calculateSmoothDelta(fingerId));		
					if(Input.GetTouch(i).phase == TouchPhase.Ended || Input.GetTouch(i).phase == TouchPhase.Canceled){
						activeTouches[fingerId] = false;
						if(draggedGOs[fingerId]!=null){
							argumentTouches[fingerId].touch.deltaPosition = Input.GetTouch(i).deltaPosition;
							argumentTouches[fingerId].touch.fingerId = Input.GetTouch(i).fingerId;
							argumentTouches[fingerId].touch.phase = Input.GetTouch(i).phase;
							argumentTouches[fingerId].touch.position =  Input.GetTouch(i).position;
							
							if(draggedGOs[fingerId]!=null){
								draggedGOs[fingerId].SendMessage("OnFingerUp", argumentTouches[fingerId]);//Este draggedGOs drop del movimiento del
								//fingerId se necesitó liberar en el proceso del botón finger que borrará la correspondencia si sobre su esfera aparece el botón ui. Si no es así se liberan aquí

								Ray ray= cam.ScreenPointToRay(Input.GetTouch(i).position );
								// Counts as a button press only if the release ray, within 30
								// units, hits the object the touch started on.
								if(Physics.Raycast(ray,out hit,30,layerMask)  && hit.transform.gameObject==draggedGOs[fingerId])									
									draggedGOs[fingerId].SendMessage("OnFingerUpAsButton", argumentTouches[fingerId]);
							}

						}

						if(fingerOverGOs[fingerId]!=null){
							argumentTouches[fingerId].touch.deltaPosition = Input.GetTouch(i).deltaPosition;
							argumentTouches[fingerId].touch.fingerId = Input.GetTouch(i).fingerId;
							argumentTouches[fingerId].touch.phase = Input.GetTouch(i).phase;
							argumentTouches[fingerId].touch.position =  Input.GetTouch(i).position;
							argumentTouches[fingerId].delta = fingerDeltaPositions[fingerId];
							fingerOverGOs[fingerId].SendMessage("OnFingerOverPassed", argumentTouches[fingerId]);//Al velocidad mínima no se guarda información, luego no será utilizada en el GO
							fingerOverGOs[fingerId]=null;
						}
					 
					}
				}
			
			}
			
			//Actualizado de los finger
			for(i=0;i<supportedTouches;i++){
				// Touches ended this frame were already marked inactive, so they get no drag
				// message.
				if(activeTouches[i]){
					argumentTouches[i].touch.deltaPosition = touches[i].deltaPosition;
					argumentTouches[i].touch.fingerId = touches[i].fingerId;
					argumentTouches[i].touch.phase = touches[i].phase;
					argumentTouches[i].touch.position =  touches[i].position;
					argumentTouches[i].delta = fingerDeltaPositions[i];
					//ray calculado desde camara (en este caso all camara)
					Ray ray= cam.ScreenPointToRay(touches[i].position);
					if(Physics.Raycast(ray,out hit,30,layerMask)){
						GameObject hitGO = hit.transform.gameObject;
						//We retrieve the gameObject and send the event ray
						
						//Si es el inicio de un touch(GO fingerId no está over los demás)
						if(touches[i].phase == TouchPhase.Began){
							// On Began the hit object gets OnFingerDown and becomes the drag
							// target for the whole touch, even if the finger leaves it.
							argumentTouches[i].touch.worldPosition = hit.point;
							hitGO.SendMessage("OnFingerDown", argumentTouches[i]);
							draggedGOs[i] = hitGO;
						}
						else
							if(hitGO!=draggedGOs[i]){//Si el touch pulsado está sobre un GO distinto a
								//sobre el que se inició el tocado de finger
								
								hitGO.SendMessage("OnFingerOver", argumentTouches[i]);//Se envía el mensaje de que el finger
								//está haciendo over sobre el GO, es independiente que se haya mandado o no un over al fingerId anterior, este GO tendrá que saber como funcionar
								//si también finger over se pasa el mensaje respectivo al anterior GO  de over
								if(fingerOverGOs[i]!=hitGO){
									
									if(fingerOverGOs[i]!=null)
										fingerOverGOs[i].SendMessage("OnFingerOverPassed", argumentTouches[i]);//Al velocidad mínima no se guarda información, luego no será utilizada en el GO
									
									fingerOverGOs[i]=hitGO;
								}
							}
					}else{//Si el raycast no coincide con ningún GO
						// A touch that starts on nothing clears the drag target, so no drag
						// messages follow.
						if(touches[i].phase == TouchPhase.Began)//Inicio de un touch
							draggedGOs[i]=null;
						
						//Nos indica que ya no hace over sobre el GO correspondiente
						if(fingerOverGOs[i]!=null){
							fingerOverGOs[i].SendMessage("OnFingerOverPassed", argumentTouches[i]);//Al velocidad mínima no se guarda información, luego no será utilizada en el GO
							fingerOverGOs[i]=null;
						}
					}
					//Se manda el drag del finger sobre el GO que objetivo que fue primeramente tocado
					if(draggedGOs[i]!=null)
						draggedGOs[i].SendMessage("OnFingerDrag", argumentTouches[i]);
					
				}			
				
			}
				
			
		
		}
		else{//Fin del control de touches

			///////////////////////////////////////////////////////////////////////Control de mouse
			//////////////////////////////////////////////////////////////////////
			if(Input.GetButtonDown("Fire1") && Input.touchCount==0){
			
				// The mouse is only taken up when no touches are present.
				mouseControl = true;
				mouseArgumentTouch.touch.deltaPosition.x = Input.GetAxis("Mouse X");
				mouseArgumentTouch.touch.deltaPosition.y = Input.GetAxis("Mouse Y");
				// fingerId 10000 keeps the mouse apart from real touch ids.
				mouseArgumentTouch.touch.fingerId = 10000;
				mouseArgumentTouch.touch.phase = TouchPhase.Began;
				mouseArgumentTouch.touch.position =  Input.mousePosition;
				StartCoroutine(calculateMouseDelta());
				//ray calculado desde la cámara
				
				if(readGuiButtons)
					tappedButton = clickedOnButton();
				

				if(tappedButton!=null)
					tappedButton.SendMessage("OnFingerDown");
				else{
					mouseRay = cam.ScreenPointToRay(Input.mousePosition);
					if(Physics.Raycast(mouseRay,out hit,30,layerMask)){
						mouseArgumentTouch.touch.worldPosition = hit.point;
						mouseDragGO = hit.transform.gameObject;
						mouseDragGO.SendMessage("OnFingerDown", mouseArgumentTouch);
						
					}
				}  
				
				
				
			}
			
			
			if(Input.GetButton("Fire1") && mouseControl==true){
				mouseArgumentTouch.touch.deltaPosition.x = Input.GetAxis("Mouse X");
				mouseArgumentTouch.touch.deltaPosition.y = Input.GetAxis("Mouse Y");
				mouseArgumentTouch.touch.fingerId = 10000;
				// In the press frame this block also runs, and the phase stays Began.
				if(Input.GetButtonDown("Fire1")==true)
					mouseArgumentTouch.touch.phase = TouchPhase.Began;
				else
				mouseArgumentTouch.touch.phase = TouchPhase.Moved;
				mouseArgumentTouch.touch.position =  Input.mousePosition;
				if(tappedButton!=null)
					tappedButton.SendMessage("OnFingerDrag");
				else							
					if(mouseDragGO!=null)
						mouseDragGO.SendMessage("OnFingerDrag", mouseArgumentTouch);
				
				//ray calculado desde la cámara
				mouseRay = cam.ScreenPointToRay(Input.mousePosition);
				
				if(Physics.Raycast(mouseRay,out hit,30,layerMask)){
					GameObject hitGO = hit.transform.gameObject;
					if(hitGO != mouseDragGO){
						hitGO.SendMessage("OnFingerOver", mouseArgumentTouch);
						if(mouseOverGO!=hitGO){
							if(mouseOverGO!=null)
								mouseOverGO.SendMessage("OnFingerOverPassed", mouseArgumentTouch);
							mouseOverGO=hitGO;
						}
					}
				}else if(mouseOverGO!=null){
					mouseOverGO.SendMessage("OnFingerOverPassed", mouseArgumentTouch);
					mouseOverGO=null;
				}
			}
			if(Input.GetButtonUp("Fire1") && mouseControl==true){
				mouseArgumentTouch.touch.deltaPosition.x = Input.GetAxis("Mouse X");
				mouseArgumentTouch.touch.deltaPosition.y = Input.GetAxis("Mouse Y");
				mouseArgumentTouch.touch.fingerId = 10000;
				mouseArgumentTouch.touch.phase = TouchPhase.Ended;
				mouseArgumentTouch.touch.position =  Input.mousePosition;
				if(tappedButton!=null){
					tappedButton.SendMessage("OnFingerUp", mouseArgumentTouch);
					if(tappedButton.GetComponent<GUITexture>().HitTest(Input.mousePosition))
						tappedButton.SendMessage("OnFingerUpAsButton");
					tappedButton=null;
				}
				else{

					// A release with no drag target and no GUI button reports TouchGestureEnd to
					// this object instead.
					if(mouseDragGO!=null){
						mouseDragGO.SendMessage("OnFingerUp", mouseArgumentTouch);

						//ray calculado desde la cámara
						Ray ray= cam.ScreenPointToRay(Input.mousePosition);

						if(Physics.Raycast(ray,out mouseHit,30,layerMask) && mouseHit.transform.gameObject==mouseDragGO)
							mouseDragGO.SendMessage("OnFingerUpAsButton", mouseArgumentTouch);

					}
					else							
						gameObject.SendMessage("TouchGestureEnd", mouseArgumentTouch);//Gesto touches está listo
				
					if(mouseOverGO!=null)
						mouseOverGO.SendMessage("OnFingerOverPassed", mouseArgumentTouch);
				}
				
				// The mouse state is reset however the release was handled.
				mouseDragGO=null;
				mouseOverGO=null;
				mouseControl = false;
			}	
			///////////////////////////////////////////////////////////////////////Fin de control de mouse
			///////////////////////////////////////////////////////////////////////////////////////////////
			
		}
	}

	/// <summary>
	/// Returns the hit button with the largest z, or null if none is hit. Every tagged button needs
	/// a GUITexture.
	/// </summary>
	public virtual GameObject tappedOnButton(){

	    GameObject btnReturn = null;
		//We find all Buttons and save their 
		GameObject []buttonsGOs = GameObject.FindGameObjectsWithTag(buttonTagName);

		foreach(GameObject buttonGO in buttonsGOs){

			if(buttonGO.GetComponent<GUITexture>().HitTest(Input.GetTouch(0).position)){//Si asciende aquí
				if(btnReturn==null)
					btnReturn=buttonGO;
				else{//Conflicto el botón anterior por delante?
					if(buttonGO.transform.position.z>btnReturn.transform.position.z)
						btnReturn=buttonGO;
				}
			}

		}//Fin de búsqueda de botones

		return btnReturn;
	}//Fin de tappedOnButton()

	/// <summary>
	/// Same as tappedOnButton but uses the mouse position, so it needs no touch.
	/// </summary>
	public virtual GameObject clickedOnButton(){
		
		GameObject btnReturn = null;
		//We find all Buttons and save their 
		GameObject []buttonsGOs = GameObject.FindGameObjectsWithTag(buttonTagName);
		
		foreach(GameObject buttonGO in buttonsGOs){
			
			if(buttonGO.GetComponent<GUITexture>().HitTest(Input.mousePosition)){//Si asciende aquí
				if(btnReturn==null)
					btnReturn=buttonGO;
				else{//Conflicto el botón anterior por delante?
					if(buttonGO.transform.position.z>btnReturn.transform.position.z)
						btnReturn=buttonGO;
				}
			}
			
		}//Fin de búsqueda de botones
		
		return btnReturn;
	}//Fin de clickedOnButton()

}
