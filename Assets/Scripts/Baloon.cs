/*
 * Hangs a balloon from an anchor so that it swings as the anchor moves sideways, and later lets it
 * float away or pop. attachToAnchor runs every frame until release clears the attached flag.
 * release then rises with growing speed and destroys the balloon. pop hides it, shows textured
 * pieces and tells the object tagged BaloonStall.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class Baloon : MonoBehaviour
{
    //balloon swinging
    public Transform baloonTransform;
    public Transform stringTransform;
    public Transform anchorTransform;
    public float smoothTime = 0.3f;
    public float airResistance = 10f;
    public float limitAngle = 60f;
    float yVelocity = 0f;
    float tailXPos;
    bool attached;

    //popping balloon
    public Renderer baloonRenderer;
    public Transform popsTopParent;
    public GameObject[] pops;

    //float away
    float floatSpeed = 0f;

    public virtual void Start(){
        transform.position = anchorTransform.position;
        tailXPos = anchorTransform.position.x;

        StartCoroutine(attachToAnchor());
    }

    public virtual IEnumerator attachToAnchor(){
        float angle = 0f;
        attached = true;
        while(attached){
            transform.position = anchorTransform.position + Vector3.back * 0.3f;
            tailXPos = Mathf.SmoothDamp(tailXPos, transform.position.x, ref yVelocity, smoothTime);

            // The swing angle is the tail's lag behind the anchor's x times airResistance: a lag
            // of 0.5 at resistance 10 gives 5 degrees. A lag of 8 would give 80, so it is clamped
            // to 60 and the tail is reset 6 units behind.
            angle = (transform.position.x - tailXPos) * airResistance;
            if(Mathf.Abs(angle) > limitAngle){
                angle = Mathf.Clamp(angle, -limitAngle, limitAngle);
                tailXPos = transform.position.x - angle/airResistance;
            }

            stringTransform.localEulerAngles = new Vector3(stringTransform.localEulerAngles.x, stringTransform.localEulerAngles.y, angle);
            // The balloon turns half as far the other way as the string.
            baloonTransform.localEulerAngles = new Vector3(baloonTransform.localEulerAngles.x, baloonTransform.localEulerAngles.y, angle * -0.5f);

            yield return null;
        }
    }

    public virtual IEnumerator release(){

        // Clearing the flag ends the attachToAnchor loop on its next frame.
        attached = false;
        StartCoroutine(accelerateFloatSpeed());
        StartCoroutine(animateRotationTo(transform, Vector3.zero, 2f));

        while(transform.position.y < 20){
            transform.Translate(Vector3.up * Time.deltaTime * floatSpeed);
            yield return null;
        }
        Destroy(gameObject);
    }

    public virtual IEnumerator accelerateFloatSpeed(){
        float maxFloatSpeed = 5f;

        while(floatSpeed < maxFloatSpeed){
            // Adds 0.075 per physics step, so reaching the cap of 5 takes about 67 steps.
            floatSpeed += 0.075f;
            yield return new WaitForFixedUpdate(); 
        }
    }

    public virtual IEnumerator animateRotationTo(Transform refTransform, Vector3 targetEulerAngles, float duration){
        // Starting at one frame's time means the first frame already moves; after the loop the
        // exact target is written.
        float time = Time.deltaTime;
        Vector3 startValue = Geometry.EulerAnglesToHumanAngles(refTransform.localEulerAngles);
        Vector3 changeInValue = Geometry.EulerAnglesToHumanAngles(targetEulerAngles) - startValue;

        while(time < duration){
            refTransform.localEulerAngles = Tween.QuadIn(time, startValue, changeInValue, duration);
            time += Time.deltaTime;
            yield return null;
        }
        refTransform.localEulerAngles = targetEulerAngles;
    }

    public virtual IEnumerator pop(){

        //Deactivate this Baloon
        popsTopParent.parent = null;
        popsTopParent.gameObject.GetComponent<Animation>().Play();
        // Turning off the collider stops further taps from popping it again.
        baloonRenderer.gameObject.GetComponent<Collider>().enabled = false;

        GameObject baloonStall = GameObject.FindGameObjectWithTag("BaloonStall");
        baloonStall.SendMessage("baloonPopped", gameObject);

        foreach(GameObject pop in pops){
            Renderer popRend = pop.GetComponent<Renderer>();
            popRend.enabled = true;
                        
            popRend.material.mainTexture = baloonRenderer.material.mainTexture;
        }
        
        stringTransform.gameObject.GetComponent<Renderer>().enabled = false;
        baloonRenderer.enabled = false;

        yield return new WaitForSeconds(0.08f);//pop animation duration
        Destroy(popsTopParent.gameObject);
    }

    public virtual IEnumerator popFingerUp(){
        // The balloon object itself is destroyed on finger up, after the same 0.08 seconds.
        yield return new WaitForSeconds(0.08f);//pop animation duration
        Destroy(gameObject);
    }
}
