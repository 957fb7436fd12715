/// <summary>
/// Shows plant growth by sampling the StrawberryGrow clip at a fraction of its length instead of
/// playing it. dailyGrow holds that fraction for each day, indexed by GameData.day. grow starts
/// refill, which, once enough time has built up, tweens from the previous day's stage to today's.
/// It then enables the fruit's collider and notifies the GameData object. Plucking rewinds the
/// plant and spawns a draggable fruit, and strawberrySnappedBack restores full growth. fullyGrown
/// and fullyWateredToday prevent growing twice.
/// </summary>
[System.Serializable]
public class StrawberryPlant : UnityEngine.MonoBehaviour
{
    private UnityEngine.Animation anim;
    private bool fullyGrown;
    private float animLength;
    private int dayOfPlanting;
    public UnityEngine.GameObject progressBar;
    public float[] dailyGrow;
    private bool fullyWateredToday;
    public UnityEngine.GameObject strawberry;
    public UnityEngine.GameObject strawberryPrefab;
    public UnityEngine.AudioClip pluckSound;
    public UnityEngine.AudioClip growSound;
    public UnityEngine.AudioClip punchSound;
    private float refillTime;
    public virtual void Awake()
    {
        // The plant registers with the progress bar in Awake, so this happens before the bar
        // receives the data sent in Start.
        progressBar.SendMessage("SetPlant", gameObject);
    }
    public virtual void Start()
    {
        anim = GetComponent<UnityEngine.Animation>();
        animLength = anim["StrawberryGrow"].length;
        progressBar.SendMessage("fillDailyGrowVar", dailyGrow);
        progressBar.SendMessage("fillDayOfPlantingVar", dayOfPlanting);
        progressBar.SendMessage("strawberryInitGrow");
        // On layer 1, Pluck blends over the layer-0 grow pose.
        anim["Pluck"].layer = 1;
        initGrow(0);
    }

    /// <summary>
    /// progress is not read. Each call starts a new refill coroutine.
    /// </summary>
    public virtual void grow(float progress)
    {
        if (fullyGrown)
        {
            return;
        }
        StartCoroutine(refill());
    }

    public virtual void initGrow(float progress)
    {
        if (fullyGrown)
        {
            return;
        }
        anim.Play();
        // The pattern of play, set time, enable, Sample and then disable freezes the plant at one
        // pose without the clip advancing.
        anim["StrawberryGrow"].time = animLength * progress;
        anim["StrawberryGrow"].enabled = true;
        anim.Sample();
        anim["StrawberryGrow"].enabled = false;
        // Only an exact 1 counts as full growth and enables the fruit's collider.
        if (progress == 1)
        {
            strawberry.GetComponent<UnityEngine.Collider>().enabled = true;
            fullyGrown = true;
        }
    }

    public virtual System.Collections.IEnumerator refill()
    {
        float newGrow;
        float time;
        float d;
        float startV;
        float changeV;
        if (!fullyWateredToday)
        {
            // refillTime is never reset, so growth starts only after enough calls have added it
            // up. For example, at 60 fps, six calls add about 0.1 s.
            if (refillTime >= 0.1f)
            {

                if (growSound != null) GetComponent<UnityEngine.AudioSource>().PlayOneShot(growSound, 0.5f);
                fullyWateredToday = true;

                if (GameData.day > 0)
                {
                    // This is the previous day's stage, kept below the last index. For example,
                    // with 5 entries, day 3 uses index 2 and day 10 uses index 3.
                    newGrow = dailyGrow[UnityEngine.Mathf.Clamp(GameData.day - 1, 0, dailyGrow.Length - 2)];

                }
                else
                {
                    newGrow = 0;
                }

                time = UnityEngine.Time.deltaTime;
                d = 1f;
                startV = newGrow;
                // Today's target is clamped to the last index, so with 5 entries day 10 uses index
                // 4.
                changeV = dailyGrow[UnityEngine.Mathf.Clamp(GameData.day, 0, dailyGrow.Length - 1)] - newGrow;
                while (time < d)
                {
                    anim.Play();
                    newGrow = Tween.Linear(time, startV, changeV, d);
                    anim["StrawberryGrow"].time = animLength * newGrow;
                    anim["StrawberryGrow"].enabled = true;
                    anim.Sample();
                    anim["StrawberryGrow"].enabled = false;
                    time = time + UnityEngine.Time.deltaTime;
                    yield return null;
                }
                // The loop stops short of d, so the final pose is sampled exactly here.
                anim.Play();
                anim["StrawberryGrow"].time = animLength * dailyGrow[UnityEngine.Mathf.Clamp(GameData.day, 0, (dailyGrow.Length - 1))];
                anim["StrawberryGrow"].enabled = true;
                anim.Sample();
                anim["StrawberryGrow"].enabled = false;
                strawberry.GetComponent<UnityEngine.Collider>().enabled = true;
                UnityEngine.GameObject.FindGameObjectWithTag("GameData").SendMessage("caterpillarHadFun");
            }
            else
            {
                refillTime = refillTime + UnityEngine.Time.deltaTime;
            }
        }
    }

    public virtual void strawberryPlucked(ArgumentTouch argumentTouch)
    {
        strawberry.GetComponent<UnityEngine.Collider>().enabled = false;
        anim.Play();

        // The next-to-last stage is the pose the plant shows after its fruit is removed.
        anim["StrawberryGrow"].time = animLength * dailyGrow[dailyGrow.Length - 2];

        anim["StrawberryGrow"].enabled = true;
        anim.Sample();
        anim["StrawberryGrow"].enabled = false;
        // Clearing both flags lets a later refill grow the plant again.
        fullyWateredToday = false;
        fullyGrown = false;
        anim.CrossFade("Pluck", 0);
        UnityEngine.GameObject go = UnityEngine.Object.Instantiate(strawberryPrefab);
        // The new fruit receives the same ArgumentTouch, so it follows the touch that plucked it.
        go.SendMessage("pickUp", argumentTouch);
        go.SendMessage("fillParentPlantVar", gameObject);

        GetComponent<UnityEngine.AudioSource>().PlayOneShot(pluckSound);
    }
    public virtual void strawberrySnappedBack()
    {
        // Pluck is stopped and the grow clip is sampled at its full length, which shows the fully
        // grown pose.
        anim["Pluck"].enabled = false;
        anim["StrawberryGrow"].enabled = true;
        anim.Play();
        anim["StrawberryGrow"].time = animLength;

        anim.Sample();
        anim["StrawberryGrow"].enabled = false;
        fullyWateredToday = true;
        fullyGrown = true;
        strawberry.GetComponent<UnityEngine.Collider>().enabled = true;
    }
    public virtual void Main()
    {
    }
}
