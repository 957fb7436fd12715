/*
 * Draws the named icon at this object's position in the Scene view.
 */
using System;

[Serializable]
public class Gizmo : UnityEngine.MonoBehaviour
{
    public string gizmoTextureName;

    public virtual void OnDrawGizmos()
    {
        UnityEngine.Gizmos.DrawIcon(transform.position, gizmoTextureName, true);
    }
}
