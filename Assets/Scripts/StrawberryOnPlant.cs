/// <summary>
/// Forwards a finger-down on the fruit to parentPlant as strawberryPlucked, passing the same touch
/// argument.
/// </summary>
[System.Serializable]
public class StrawberryOnPlant : UnityEngine.MonoBehaviour
{
    public UnityEngine.GameObject parentPlant;
    public virtual void Start()
    {
    }
    public virtual void OnFingerDown(ArgumentTouch argumentTouch)
    {
        parentPlant.SendMessage("strawberryPlucked", argumentTouch);
    }
    public virtual void Main()
    {
    }
}
