using UnityEngine;
using System.Collections;

[System.Serializable]
public class VaineChain : MonoBehaviour {

    public float maxPullDistance = 5f;

    private Transform parentTransform;

    public void Start()
    {
        parentTransform = transform.parent;
    }

    public IEnumerator OnFingerDown(ArgumentTouch argumentTouch)
    {
        //The plane we use to project the finger position onto, i.e. the finger position gets projected to this plane.
        GameObject liftProjectionPlane = GameObject.FindGameObjectWithTag("LiftProjectionPlane");
        liftProjectionPlane.GetComponent<Collider>().enabled = true;
        // Move the plane to the chain's depth so the raycast hit, and with it the chain, stays at
        // the same z while dragging.
        liftProjectionPlane.transform.position = new Vector3(liftProjectionPlane.transform.position.x, liftProjectionPlane.transform.position.y, parentTransform.position.z);

        Transform vineSnapOnTransform = GameObject.Find("VineSnapToObject").transform;

        //used to project the touch position from 2d to 3d
        Ray ray = new Ray();
        RaycastHit hit = new RaycastHit();
        int liftProjectionPlaneLayerMask = 1 << LayerMask.NameToLayer("LiftProjectionPlane");

        //move this vaine chain as long as the player touches it
        float sqrPullDistance = 0;
        // Squared lengths avoid a square root: with maxPullDistance 5 the loop stops once the
        // squared distance reaches 25.
        while(argumentTouch.touch.phase != TouchPhase.Ended && argumentTouch.touch.phase != TouchPhase.Canceled && sqrPullDistance < maxPullDistance*maxPullDistance)
        {
            ray = Camera.main.ScreenPointToRay(argumentTouch.touch.position);

            //If the position cast to 3d is in a reasonable distance, continue moving this object.
            if(Physics.Raycast(ray, out hit, 100f, liftProjectionPlaneLayerMask))
            {
                parentTransform.position = hit.point;
                // A miss leaves the last pulled distance in place, so only a hit can end the loop
                // by distance.
                sqrPullDistance = (hit.point - vineSnapOnTransform.position).sqrMagnitude;
            }

            yield return null;
        }

        yield break;
    }
}
