/// <summary>
/// Serializable touch record with screen, raw and world positions, motion deltas, phase and tap
/// count; Strawberry.pickUp reads its position and phase every frame.
/// </summary>
[System.Serializable]
public class ArtificialTouch : System.Object
{
    public UnityEngine.Vector2 deltaPosition;

    public float deltaTime;

    public int fingerId;

    public UnityEngine.TouchPhase phase;

    public UnityEngine.Vector2 position;

    public UnityEngine.Vector2 rawPosition;

    public int tapCount;

    public UnityEngine.Vector3 worldPosition;
}
