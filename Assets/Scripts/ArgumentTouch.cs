/// <summary>
/// Carries one touch plus a delta and touching flag as one message argument.
/// </summary>
[System.Serializable]
public class ArgumentTouch : System.Object
{
    public ArtificialTouch touch;

    public UnityEngine.Vector2 delta;

    public bool touching;
}
