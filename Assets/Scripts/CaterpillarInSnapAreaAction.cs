/*
 * Keeps an object hung from a 2D chain under the caterpillar while it is dragged. Its parent is
 * made kinematic and placed on the caterpillar, then held within 4.2 units of the chain top. The
 * parent swings around z to match, and the caterpillar copies the resulting rotation. Releasing or
 * leaving the area hands the parent back to physics.
 */
using UnityEngine;

[System.Serializable]
public class CaterpillarInSnapAreaAction : MonoBehaviour
{
	public Rigidbody2D parentRigidbody2D;
	
	public Transform topChainTransform;
	
	private Transform caterpillarTransform;
	
	public void Start()
	{
		this.caterpillarTransform = GameObject.FindGameObjectWithTag("Caterpillar").transform;
	}
	
	public void draggingCaterpillar(Vector3 caterpillarPosition)
	{	
		this.parentRigidbody2D.isKinematic = true;
		
		// The parent keeps its own depth, so only x and y follow the caterpillar.
		caterpillarPosition.z = this.transform.parent.position.z;
		// The child's local offset is subtracted so that this object, not its parent, sits on the
		// caterpillar point.
		this.transform.parent.position = caterpillarPosition - this.transform.localPosition;
		
		Vector3 vectorDistance = this.transform.parent.position - topChainTransform.position;
		
		// constrain distance from chain
		float sqrDistance = vectorDistance.sqrMagnitude;
		
		// Beyond 4.2 units, the parent is pulled back onto a 4.2-unit radius from the chain top.
		if (sqrDistance > 4.2f*4.2f)
		{
			vectorDistance.Normalize();
			vectorDistance *= 0.42f*10;
			this.transform.parent.position = topChainTransform.position + vectorDistance;
		}
			
		// Vector3.Angle is unsigned from 0 to 180; it is negated on the left so the parent can
		// swing either way.
		float angle = Vector3.Angle(Vector3.down, vectorDistance);
		
		// if you're on the left
		if (vectorDistance.x < 0)
			angle *= -1;
		
		Vector3 parentAngles = this.transform.parent.eulerAngles;
		parentAngles.z = angle;
		this.transform.parent.eulerAngles = parentAngles;
		
		this.caterpillarTransform.eulerAngles = this.transform.eulerAngles;		
	}
	
	public void caterpillarReleased()
	{
		this.parentRigidbody2D.isKinematic = false;
		print ("Caterpillar released!!!!");
	}

	public void caterpillarIsOutOfSnapArea()
	{
		parentRigidbody2D.isKinematic = false;
		
		// Only the yaw is kept, so the caterpillar stands upright again.
		Vector3 angles = this.caterpillarTransform.eulerAngles;
		angles.x = 0;
		this.caterpillarTransform.eulerAngles = angles;
		angles = this.caterpillarTransform.eulerAngles;
		angles.z = 0;
		this.caterpillarTransform.eulerAngles = angles;


	}
	
}
