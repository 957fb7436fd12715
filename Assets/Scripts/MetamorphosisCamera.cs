using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Boo.Lang;
/// <summary>
/// Camera that sways around pivotalPosition with accelerometer tilt and runs the metamorphosis and
/// ending cutscenes.
/// </summary>
[Serializable]
public class MetamorphosisCamera : MonoBehaviour
{
    public Transform lookAtTarget;//transform looked at by the camera
    public Vector2 tiltAmount = new Vector2(-3f, 1.5f);//how much the camera tilts according to accelerometer
    public float smoothTime = 0.3f;//amount of lag of the camera in position
    private Vector3 targetPosition;//where the camera is trying to move to
    private Vector3 pivotalPosition;
    private Vector3 acceleration = Vector3.zero;//modified acceleration
    private Vector3 velocity = Vector3.zero;//current velocity, built up by SmoothDamp()
    private GameObject fadeCam;//reference to the automatically added camera that fades in and out
    private AudioSource aSource;
    private float currTilt;//amount of tilt on accelerometer
    private float standStillTime;
    public Transform cocoon;//the cocoon
    public Vector3 targetCocoonPosition;//where the cocoon will go when the metamorphosis happens
    public Vector3 targetCocoonEulerAngles;//the rotation the cocoon will spin to when metamorphosis happens
    public Vector3 targetCameraPosition;//where the camera will move to when metamorphosis happens
    public Vector3 targetLookAtTargetPosition;//the camera will also do a little pan when metamorphosis happens, this will be focused on
    public Texture2D fadeTextureWhite;
    public Texture2D fadeTextureBlack;
    private int cocoonAnim = 0;//once this number gets to the appropriate value, the cocoon anims are done
    private float stepBackSpeed = 7.5f;//the speed to move back at during the endgame step back cutscene
    private bool butterflyOut;//is it peak summer yet??
    private int musicFadeID;//this is used to make sure there are no overlapping music fading coroutines
    public virtual void Start()
    {
        //set up the references
        aSource = GetComponent<AudioSource>();
        //fade in from black
        fadeCam = iTween.CameraFadeAdd(fadeTextureBlack);
        StartCoroutine(fadeIn());
        //the way the camera movement works is it adds offsets to this position
        //so the camera moves around this point
        lookAtTarget.parent = null;//separates it from its parent
        pivotalPosition = GameObject.FindGameObjectWithTag("CameraSnapPoint").transform.position;//seek out and find the starting point
        lookAtTarget.position = GameObject.FindGameObjectWithTag("CameraLookAtTargetSnapPoint").transform.position;//yeah we need one of these as well
        //music
        if (PlayerPrefs.GetInt("MuteMusic",0) == 1)
            GameData.muteMusic = true;
        else
        {
            GameData.muteMusic = false;//just to make sure
            StartCoroutine(fadeMusicTo(.55f));
        }
        //this is to change the camera background to winter
        if (SeasonSwitcher.selectedSeason == SeasonSwitcher.Season.Winter)
        {
            Instantiate((GameObject)Resources.Load("ChristmasEnviro_MetamorphosisScene", typeof(GameObject)));
        }
    }
    public virtual IEnumerator fadeIn()
    {
        GUITexture fadeCamGuiTexture = fadeCam.GetComponent<GUITexture>();
        // Starts half opaque, holds for 1 s, then fades to clear over 1 s.
        fadeCamGuiTexture.color = new Color(fadeCamGuiTexture.color.r, fadeCamGuiTexture.color.g, fadeCamGuiTexture.color.b, 0.5f);
        yield return new WaitForSeconds(1f);
        float tCursor = 0;
        while (tCursor < 1f)
        {
            fadeCamGuiTexture.color = new Color(fadeCamGuiTexture.color.r, fadeCamGuiTexture.color.g, fadeCamGuiTexture.color.b, Tween.Linear(tCursor,0.5f,-0.5f,1f));
            tCursor += Time.deltaTime;
            yield return null;
        }
        fadeCamGuiTexture.color = new Color(fadeCamGuiTexture.color.r, fadeCamGuiTexture.color.g, fadeCamGuiTexture.color.b, 0);
    }
    //this is where the magic happens (the whole point of the proceeding code)
    public virtual IEnumerator metamorphosis()
    {
        //disable interaction
        Camera.main.SendMessage("enableInput", false);
        //move the camera back to see the poor cocoon/butterfly
        iTween.MoveTo(lookAtTarget.gameObject, new Hash { { "position", targetLookAtTargetPosition }, { "time", 1.75f }, { "delay", 0.25f } });
        //rotate and move the cocoon to make room for the butterfly
        iTween.MoveTo(cocoon.gameObject, new Hash { { "position", targetCocoonPosition }, { "time", 0.75f }, { "easetype", "easeOutQuad" }, { "oncomplete", "cocoonAnimComplete" }, { "oncompletetarget", gameObject } });
        // Both cocoon tweens call cocoonAnimComplete; the loop below waits for a count of 2, and
        // that counter is not reset here.
        iTween.RotateTo(cocoon.gameObject, new Hash { { "rotation", targetCocoonEulerAngles }, { "time", 0.5f }, { "delay", 0.3f }, { "easetype", "easeInOutQuad" }, { "oncomplete", "cocoonAnimComplete" }, { "oncompletetarget", gameObject } });
        //move the camera onto the cocoon for a little bit
        //make it wait for a while
        float tCursor = Time.deltaTime;//will be used as a place in time between startPosition and the target
        Vector3 startPosition = pivotalPosition;
        yield return new WaitForSeconds(0.25f);
        //then do the movement for set amount of time
        while (tCursor < 0.9f)
        {
            pivotalPosition = Tween.QuadInOut(tCursor, startPosition, targetCameraPosition - startPosition, 0.9f);
            tCursor += Time.deltaTime;
            yield return null;
        }
        //end the sequence by waiting until the cocoon animations are done
        pivotalPosition = targetCameraPosition;
        while (cocoonAnim < 2)
        {
            print(cocoonAnim);
            yield return null;
        }
        //re-enable interaction
        Camera.main.SendMessage("enableInput", true);
        cocoon.SendMessage("activate");
    }
    public virtual void cocoonAnimComplete()
    {
        cocoonAnim += 1;
    }
    public virtual IEnumerator startSteppingBack()
    {
        butterflyOut = true;
        StartCoroutine(fadeMusicTo(0f));
        yield return new WaitForSeconds(0.5f);
        // moveBack never ends; it keeps drifting until the scene is loaded.
        StartCoroutine(moveBack());
        //sharply accelerate
        float time = Time.deltaTime;//used as time in move back speed
        while (time < 1f)
        {
            // Step-back speed eases from 7.5 to 0.5 over 1 s, then stays at 0.5 for 16 s.
            stepBackSpeed = Tween.QuadOut(time,7.5f,-7f,1f);
            time += Time.deltaTime;
            yield return null;
        }
        //become super slow now
        stepBackSpeed = 0.5f;
        //wait for a while
        yield return new WaitForSeconds(16f);
        //fade out sequence
        time = 0;
        GUITexture fadeCamGuiTexture = fadeCam.GetComponent<GUITexture>();//get a reference to that black screen texture
        fadeCamGuiTexture.texture = fadeTextureWhite;
        while (time < 3)
        {
            fadeCamGuiTexture.color = new Color(fadeCamGuiTexture.color.r, fadeCamGuiTexture.color.g, fadeCamGuiTexture.color.b, Tween.QuadIn(time,0f,0.5f,3f));
            time += Time.deltaTime;
            yield return null;
        }
        fadeCamGuiTexture.color = new Color(fadeCamGuiTexture.color.r, fadeCamGuiTexture.color.g, fadeCamGuiTexture.color.b, 0.5f);
        //end of game
        PlayerPrefs.SetInt("Hatched", 0);
        GameData.hatched = false;
        yield return new WaitForSeconds(2f);
        Application.LoadLevel("_LoadingScene");
    }
    public virtual IEnumerator moveBack()
    {
        while (true)
        {
            pivotalPosition.z -= stepBackSpeed*Time.deltaTime;
            yield return null;
        }
    }
    public virtual void Update()
    {
        acceleration.x = Input.acceleration.x;
        acceleration.y = -Input.acceleration.y;//accelerometer reads down as y+
        //are they even moving 
        currTilt = Mathf.Abs(acceleration.x) + Mathf.Abs(acceleration.y);
        // Still means the tilt sum is under 0.067; after 0.3 s still, the camera returns to
        // center.
        if (currTilt < 0.067f)//it is still
        {
            standStillTime += Time.deltaTime;
        }
        else
        {//it is not still
            standStillTime = 0;
        }
        //calm down
        if (standStillTime > .3f)
        {
            //come back to center
            acceleration = Vector3.zero;
        }
        //help use portrait by offsetting y
        acceleration.y -= 0.33f;
        acceleration *= 3;//increase acceleration's values to add more exaggeration
        acceleration.x = Mathf.Clamp(acceleration.x, -1, 1);
        acceleration.y = Mathf.Clamp(acceleration.y, -1, 1);
        // Clamped to ±1 and scaled by tiltAmount, the offset is at most 3 on x and 1.5 on y. Held
        // still: (0 - 0.33) * 3 * 1.5 puts the target about 1.5 below the pivot.
        targetPosition.y = pivotalPosition.y + acceleration.y * tiltAmount.y;
        targetPosition.x = pivotalPosition.x - acceleration.x * tiltAmount.x;
        //don't move other directions
        targetPosition.z = pivotalPosition.z;
        transform.position = Vector3.SmoothDamp(transform.position,targetPosition,ref velocity,smoothTime);//this is what makes the actual damping happen
        transform.LookAt(lookAtTarget);
    }
    public virtual IEnumerator fadeMusicTo(float targetVolume)
    {
        if (GameData.muteMusic)
        {
            yield break;
        }
        // Once the butterfly is out, fades only go down.
        if (aSource.volume < targetVolume && butterflyOut)//once the butterfly is out the music is not faded back up
        {
            yield break;
        }
        // A newer fade stops this one at its next frame.
        musicFadeID += 1;
        int internalID = musicFadeID;
        if (targetVolume > 0 && GameData.muteMusic == false)
        {
            aSource.Play();
        }
        float startValue = aSource.volume;
        float t = Time.deltaTime;
        while ((t < 2f) && (musicFadeID == internalID))//no overlapping!
        {
            aSource.volume = Tween.Linear(t, startValue, targetVolume - startValue, 2f);
            t += Time.deltaTime;
            yield return null;
        }
        if (musicFadeID == internalID)//no overlapping part 2.0!
        {
            aSource.volume = targetVolume;
            // At zero the source is stopped, not just silent.
            if (targetVolume == 0)
            {
                aSource.Stop();
            }
        }
    }
    public virtual void musicSettingsChanged()
    {
        if (GameData.muteMusic)
        {
            aSource.Stop();
        }
        else if (!butterflyOut)
        {//if butterflies are out we don't wanna start the music back up
            aSource.Play();
            // Unmuting sets 0.3 at once, without fading.
            aSource.volume = 0.3f;
        }
    }
}
