/*
 * Keeps a dragged object inside a play area. After each frame of a drag, it checks that rays cast
 * left and right still hit the layer mask, and moves the object back to its last accepted x and z
 * if either misses. OnFingerDrag sets the drag flag, and OnFingerUp clears it one frame later.
 */
using UnityEngine;
using System.Collections;
using System;

[Serializable]
public class LimitDragToPlayArea : MonoBehaviour
{
    public LayerMask layerMask;
    /// <summary>
    /// Offsets where each 100-unit ray starts from the object's centre.
    /// </summary>
    public float skin;

    Vector3 prevPos;

    int layermaskValue;

    bool dragged;

    public virtual void Start()
    {
        prevPos = transform.position;
        layermaskValue = layerMask.value;
    }

    public virtual void OnFingerDrag(ArgumentTouch argumentTouch)
    {
        dragged = true;
    }

    public virtual IEnumerator OnFingerUp()
    {
        // Waiting a frame lets LateUpdate check the final drag position before the flag clears.
        yield return null;
        dragged = false;
    }

    //everything in latUpdate bc this works on other object, not player
    public virtual void LateUpdate()
    {
        if(dragged)
        {
            //cast ray right
            if(Physics.Raycast(transform.position + Vector3.right * skin, Vector3.right, 100, layermaskValue))
            {
                //allowed to move in direction
            }
            else
            {
                //revert pos
                Vector3 resetPos = transform.position;
                resetPos.x = prevPos.x;
                transform.position = resetPos;

                resetPos.z = prevPos.z;
                transform.position = resetPos;
            }
            
            //cast ray left
            if(Physics.Raycast(transform.position + Vector3.left * skin, Vector3.left, 100, layermaskValue))
            {
                //allowed to move in direction
            }
            else
            {
                //revert pos
                Vector3 resetPos = transform.position;
                resetPos.x = prevPos.x;
                transform.position = resetPos;

                resetPos.z = prevPos.z;
                transform.position = resetPos;
            }

            // Taken after any revert, so prevPos always holds the last position that passed both
            // checks.
            prevPos = transform.position;
        }
    }

    #pragma warning disable 162
    public virtual void Main() {}
}
