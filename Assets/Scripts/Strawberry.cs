/// <summary>
/// Moves a plucked fruit along with a finger and then drops it. pickUp is started by message with
/// an ArgumentTouch and reads the touch every frame until its phase is Ended. Each frame it places
/// the fruit in front of the main camera at distFromCamera, which pop and animateDistFromCameraTo
/// tween at the same time. An upward drag past a threshold moves the fruit to a random drop depth.
/// On release it sends dropFruitInLine with a ground-level position. snapFruitBack uses the plant
/// set by fillParentPlantVar, then destroys the fruit.
/// </summary>
[System.Serializable]
public class Strawberry : UnityEngine.MonoBehaviour
{
    private bool snapped;
    private float distFromCamera;
    private UnityEngine.GameObject parentPlantGO;
    public virtual void Start()
    {
    }
    // @argumentTouch is an argument Touch object passed by the 'SendMessage' method
    public virtual System.Collections.IEnumerator pickUp(ArgumentTouch argumentTouch)
    {
        UnityEngine.Vector2 initFingerPosition;
        float snappingDistance;
        float dropDistFromCamera;
        UnityEngine.Vector3 dropPos;

        // The start position is stored so that the later drag distance is measured from where the
        // touch began.
        initFingerPosition = argumentTouch.touch.position;

        distFromCamera = 12f;

        // The threshold scales with the screen. For example, at 1080 px high the finger must move
        // 189 px upward.
        snappingDistance = UnityEngine.Screen.height * 0.175f;

        UnityEngine.Vector3 eulerAngles;

        eulerAngles = transform.eulerAngles; eulerAngles.y = UnityEngine.Random.Range(0, 360f); transform.eulerAngles = eulerAngles;

        // The drop depth is a world z of 0.9 ± 1.15, turned into a distance from the camera by
        // subtracting the camera's z. For example, a camera at z = -10 with a zero offset gives
        // 10.9, which is world z 0.9 when the camera looks along +z.
        dropDistFromCamera = 0.9f + UnityEngine.Random.Range(-1.15f, 1.15f) - UnityEngine.Camera.main.transform.position.z;
        StartCoroutine(pop(distFromCamera));
        // touch holds a reference, so later changes to that same object show up here. The loop
        // ends only once its phase becomes Ended.
        while (argumentTouch.touch.phase != UnityEngine.TouchPhase.Ended)
        {
            UnityEngine.Vector3 position;

            transform.position = UnityEngine.Camera.main.ScreenToWorldPoint(new UnityEngine.Vector3(argumentTouch.touch.position.x, argumentTouch.touch.position.y, distFromCamera));
            // The fruit sits one world unit below the point under the finger.
            position = transform.position; position.y = transform.position.y - 1; transform.position = position;
            // snapped is never reset, so this branch fires at most once per fruit.
            if (!snapped && argumentTouch.touch.position.y - initFingerPosition.y > snappingDistance)
            {
                snapped = true;
                // This 0.5 s tween runs alongside the loop and changes the depth used by
                // ScreenToWorldPoint on later frames.
                StartCoroutine(animateDistFromCameraTo(dropDistFromCamera, 0.5f));
            }
            // This keeps the fruit from going below the ground plane at y = 0.
            if (transform.position.y < 0)
            {
                UnityEngine.Vector3 groundPosition;
                groundPosition = transform.position; groundPosition.y = 0; transform.position = groundPosition;

            }
            yield return null;
        }

        dropPos = transform.position;

        dropPos.y = 0;

        // A drop point nearer the camera than z = -1 is replaced by a random z between -0.25 and
        // 2.05.
        if (dropPos.z < -1)
        {
            dropPos.z = 0.9f + UnityEngine.Random.Range(-1.15f, 1.15f);
        }

        gameObject.SendMessage("dropFruitInLine", dropPos);

    }

    /// <summary>
    /// The depth dips by 10% over 0.1 s and then returns. For example, a target of 12 goes to about
    /// 10.8 and back to 12. t starts at one frame's delta, so the first frame is already part of
    /// the way through.
    /// </summary>
    public virtual System.Collections.IEnumerator pop(float targetDist)
    {
        float t;
        float startV;
        t = UnityEngine.Time.deltaTime;
        startV = targetDist;
        while (t < 0.1f)
        {
            distFromCamera = Tween.QuadInOut(t, startV, (-0.1f) * targetDist, 0.1f);
            t = t + UnityEngine.Time.deltaTime;
            yield return null;
        }
        // The second half starts from wherever the first half stopped.
        t = 0;
        startV = distFromCamera;
        while (t < 0.1f)
        {
            distFromCamera = Tween.QuadInOut(t, startV, (targetDist - startV), 0.1f);
            t = t + UnityEngine.Time.deltaTime;
            yield return null;
        }
        // The loop stops before t reaches the duration, so the final value is set exactly here.
        distFromCamera = targetDist;
    }

    /// <summary>
    /// The tween starts from the current distFromCamera. It can overlap pop, and both write the
    /// same field each frame.
    /// </summary>
    public virtual System.Collections.IEnumerator animateDistFromCameraTo(float targetDist, float d)
    {
        float t;
        float startV;
        t = UnityEngine.Time.deltaTime;
        startV = distFromCamera;
        while (t < d)
        {
            distFromCamera = Tween.QuadInOut(t, startV, (targetDist - startV), d);
            t = t + UnityEngine.Time.deltaTime;
            yield return null;
        }
        distFromCamera = targetDist;
    }

    public virtual void snapFruitBack()
    {
        // parentPlantGO stays null until fillParentPlantVar is received.
        if (parentPlantGO != null)
        {

            parentPlantGO.SendMessage("strawberrySnappedBack");
        }
        UnityEngine.Object.Destroy(gameObject);
    }
    /// <summary>
    /// When input is turned off, the fruit goes back to its plant.
    /// </summary>
    public virtual void inputDisabled()
    {
        snapFruitBack();
    }
    public virtual void fillParentPlantVar(UnityEngine.GameObject GO)
    {
        parentPlantGO = GO;
    }
    public virtual void Main()
    {
    }
}
