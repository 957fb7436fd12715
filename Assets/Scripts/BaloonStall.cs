/*
 * Runs the balloon stand: a tap sends the caterpillar to the boarding point, and a balloon is
 * either added at once or the purchase menu is shown. The baloons array tracks up to three spawned
 * balloons. Adding, popping and releasing rebuild that array, and adjustBaloons then animates each
 * balloon to the rotation, string length and air resistance set for that count. At three balloons
 * the caterpillar is told to float.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BaloonStall : MonoBehaviour
{
    public GameObject iapMenu;

    public GameObject balloonPanel;

    public Transform boardingPosTransform;
    Vector3 initScale;

    public GameObject baloonPrefab;
    public Texture2D[] baloonTextures;

    //1 baloon based
    public Vector3[] oneBaloonRotation;
    public float[] oneBaloonStringLengths;

    //2 baloon based
    public Vector3[] twoBaloonRotations;
    public float[] twoBaloonStringLengths;

    //3 baloon based
    public Vector3[] threeBaloonRotations;
    public float[] threeBaloonStringLengths;

    int textureArrayPointer = 0;

    public GameObject[] baloons;
    public Transform caterpillarHand;

    public AudioClip popSound;
    public AudioClip inflateSound;
    public AudioClip tapSound;

    public virtual void Start(){
        initScale = transform.localScale;
    }

    int wobbleID = 0;
    public virtual void OnFingerDown(){
        // Bumping the wobble ID on touch ends any wobble in progress.
        wobbleID++;
    }
    public virtual void OnFingerUp(){
    }

    public virtual void OnFingerUpAsButton(){
        GameObject.FindGameObjectWithTag("Caterpillar").SendMessage("baloonStallTapped", boardingPosTransform.position);
        GetComponent<AudioSource>().PlayOneShot(tapSound);
    }

    public virtual IEnumerator wobble(){
        // Each run takes a fresh ID and stops as soon as another wobble or a finger down changes
        // it. Only a run that is not superseded ends by restoring the scale captured in Start.
        wobbleID++;
        int internalID = wobbleID;

        float time = Time.deltaTime;
        float duration = 0.3f;
        Vector3 startValue = transform.localScale;
        Vector3 changeInValue = initScale - startValue;

        while(time < duration && wobbleID == internalID){
            transform.localScale = Tween.BackOut(time, startValue, changeInValue, duration, 2.70158f);
            time += Time.deltaTime;
            yield return null;
        }
        if(wobbleID == internalID)
            transform.localScale = initScale;
    }

    public virtual void displayIAPMenu(){
        // When purchases are unlocked a balloon is added directly; otherwise the menu and balloon
        // panel are shown.
        if(IAPContentManager.IAPsUnlocked())
            addBaloon();
        else{
            iapMenu.SetActive(true);
            balloonPanel.SetActive(true);
        }
    }

    public virtual void addBaloon(){
        // No more than three balloons are added.
        if(baloons.Length >= 3)
            return;

        List<GameObject> newBaloons = new List<GameObject>();
        // Popped balloons are destroyed, and destroyed Unity objects compare equal to null, so
        // they are dropped here.
        for(var i = 0; i < baloons.Length; i++){
            if(baloons[i] != null)
                newBaloons.Add(baloons[i]);
        }

        GameObject newBaloonGO = Instantiate(baloonPrefab);
        Baloon newBaloon = (Baloon)newBaloonGO.GetComponent(typeof(Baloon));
        newBaloon.anchorTransform = caterpillarHand;

        newBaloons.Add(newBaloonGO);
        baloons = newBaloons.ToArray();

        // The first balloon starts the texture index at a random value, and each balloon then
        // takes the next index with wraparound. With 4 textures and a random 3, the first balloon
        // gets texture 0 and the next gets 1.
        if(baloons.Length == 1){
            textureArrayPointer = Random.Range(0, baloonTextures.Length);
        }

        textureArrayPointer++;
        textureArrayPointer = textureArrayPointer % baloonTextures.Length;

        newBaloon.baloonRenderer.material.mainTexture = baloonTextures[textureArrayPointer];

        // Grows the new balloon from zero to the prefab's own scale over one second.
        StartCoroutine(animateScaleFrom(newBaloonGO.transform, Vector3.zero, 1));

        adjustBaloons();

        // Three is the maximum, so reaching it tells the caterpillar to float on them.
        if(baloons.Length >= 3)
            GameObject.FindGameObjectWithTag("Caterpillar").SendMessage("floatOnBaloons", 3);

        GetComponent<AudioSource>().PlayOneShot(inflateSound, 0.5f);
    }

    public virtual void baloonPopped(GameObject poppedBaloon){
        GetComponent<AudioSource>().PlayOneShot(popSound);
        List<GameObject> newBaloons = new List<GameObject>();

        // Keeps every live balloon except the popped one; the rest are then re-posed and the
        // remaining count is reported to the caterpillar.
        for(var i = 0; i < baloons.Length; i++){
            if(baloons[i] != null && baloons[i] != poppedBaloon)
                newBaloons.Add(baloons[i]);
        }

        baloons = newBaloons.ToArray();
        adjustBaloons();
        GameObject.FindGameObjectWithTag("Caterpillar").SendMessage("baloonPopped", baloons.Length);
    }

    /// <summary>
    /// Index i of each per-count array sets balloon i's rotation, its string length as the local y
    /// of its balloon transform, and its air resistance (20, 17 or 23). Those arrays need as many
    /// entries as the count, and with no balloons nothing happens.
    /// </summary>
    public virtual void adjustBaloons(){
        Baloon baloonScript = null;
        if(baloons.Length == 1){
            StartCoroutine(animateRotationTo(baloons[0].transform, oneBaloonRotation[0], 1));
            baloonScript = (Baloon)baloons[0].GetComponent(typeof(Baloon));
            StartCoroutine(animatePosTo(baloonScript.baloonTransform, new Vector3(0, oneBaloonStringLengths[0], 0), 1));
            baloonScript.airResistance = 20;
        }
        if(baloons.Length == 2){
            StartCoroutine(animateRotationTo(baloons[0].transform, twoBaloonRotations[0], 1));
            baloonScript = (Baloon)baloons[0].GetComponent(typeof(Baloon));
            StartCoroutine(animatePosTo(baloonScript.baloonTransform, new Vector3(0, twoBaloonStringLengths[0], 0), 1));
            baloonScript.airResistance = 20;

            StartCoroutine(animateRotationTo(baloons[1].transform, twoBaloonRotations[1], 1));
            baloonScript = (Baloon)baloons[1].GetComponent(typeof(Baloon));
            StartCoroutine(animatePosTo(baloonScript.baloonTransform, new Vector3(0, twoBaloonStringLengths[1], 0), 1));
            baloonScript.airResistance = 17;
        }
        if(baloons.Length == 3){
            StartCoroutine(animateRotationTo(baloons[0].transform, threeBaloonRotations[0], 1));
            baloonScript = (Baloon)baloons[0].GetComponent(typeof(Baloon));
            StartCoroutine(animatePosTo(baloonScript.baloonTransform, new Vector3(0, threeBaloonStringLengths[0], 0), 1));
            baloonScript.airResistance = 20;

            StartCoroutine(animateRotationTo(baloons[1].transform, threeBaloonRotations[1], 1));
            baloonScript = (Baloon)baloons[1].GetComponent(typeof(Baloon));
            StartCoroutine(animatePosTo(baloonScript.baloonTransform, new Vector3(0, threeBaloonStringLengths[1], 0), 1));
            baloonScript.airResistance = 17;

            StartCoroutine(animateRotationTo(baloons[2].transform, threeBaloonRotations[2], 1));
            baloonScript = (Baloon)baloons[2].GetComponent(typeof(Baloon));
            StartCoroutine(animatePosTo(baloonScript.baloonTransform, new Vector3(0, threeBaloonStringLengths[2], 0), 1));
            baloonScript.airResistance = 23;
        }
    }

    public virtual void releaseAllBaloons(){
        foreach(GameObject baloonGO in baloons){
            baloonGO.SendMessage("release");
        }

        // Emptied after messaging so the stall no longer tracks the released balloons and can add
        // new ones.
        baloons = new GameObject[0];
    }

    public virtual IEnumerator animateRotationTo(Transform refTransform, Vector3 targetEulerAngles, float duration){
        float time = Time.deltaTime;
        Vector3 startValue = Geometry.EulerAnglesToHumanAngles(refTransform.localEulerAngles);
        Vector3 changeInValue = Geometry.EulerAnglesToHumanAngles(targetEulerAngles) - startValue;

        // The null checks end the animation quietly if the balloon is destroyed partway, for
        // example by a pop.
        while(time < duration && refTransform != null){
            refTransform.localEulerAngles = Tween.QuadIn(time, startValue, changeInValue, duration);
            time += Time.deltaTime;
            yield return null;
        }
        if(refTransform != null)
            refTransform.localEulerAngles = targetEulerAngles;
    }

    public virtual IEnumerator animatePosTo(Transform refTransform, Vector3 targetPos, float duration){
        float time = Time.deltaTime;
        Vector3 startValue = refTransform.localPosition;
        Vector3 changeInValue = targetPos - startValue;

        while(time < duration && refTransform != null){
            refTransform.localPosition = Tween.QuadIn(time, startValue, changeInValue, duration);
            time += Time.deltaTime;
            yield return null;
        }
        if(refTransform != null)
            refTransform.localPosition = targetPos;
    }

    /// <summary>
    /// The initScale parameter hides the field of the same name. The target is the transform's
    /// scale when the coroutine starts, read before the first frame overwrites it; a prefab scale
    /// of 1 grown from zero is 0.5 halfway through.
    /// </summary>
    public virtual IEnumerator animateScaleFrom(Transform refTransform, Vector3 initScale, float duration){
        float time = Time.deltaTime;
        Vector3 startValue = initScale;
        Vector3 changeInValue = refTransform.localScale - initScale;

        while(time < duration && refTransform != null){
            refTransform.localScale = Tween.Linear(time, startValue, changeInValue, duration);
            time += Time.deltaTime;
            yield return null;
        }
        if(refTransform != null)
            refTransform.localScale = initScale + changeInValue;
    }
}
