/*
 * Carries the caterpillar on a NavMeshAgent and steers it like a skateboard.
 * caterpillarStartedSkating parents the caterpillar to this object and starts animationControl;
 * skateToPoint then drives the agent to a target while turning the caterpillar's yaw, and on
 * arrival either boards off (the target is on an object named "Floor") or hands the leftover turn
 * to rotationFollowThrough. The counters skateToPointID and animationControlID act as cancel
 * tokens: each coroutine keeps the value it saw at start and loops only while it is unchanged, so
 * a new skateToPoint call, boardOff or caterpilarLiftOff ends the older loops.
 */
using System;

[System.Serializable]
public class SkateAgent : UnityEngine.MonoBehaviour
{
	public UnityEngine.AI.NavMeshAgent navMeshAgent;

	public UnityEngine.Transform caterpillarTransform;

	public UnityEngine.Animation cAnimation;

	private bool forceWalkAnim;

	private bool boardingOff;

	private UnityEngine.GameObject gameData;

	private int skateToPointID;

	private int animationControlID;

	public virtual void Start()
	{
		// If no object has this tag the field stays null, and rotationFollowThrough then has
		// nothing to send its message to.
		gameData = UnityEngine.GameObject.FindGameObjectWithTag("GameData");
	}

	public virtual void resetPosition()
	{
		// The path runs from the agent to the caterpillar, and this object jumps to its last
		// corner, so a path must exist and have at least one corner.
		UnityEngine.AI.NavMeshPath navMeshPath = new UnityEngine.AI.NavMeshPath();
		navMeshAgent.CalculatePath(caterpillarTransform.position, navMeshPath);
		transform.position = navMeshPath.corners[navMeshPath.corners.Length - 1];
	}

	public virtual void caterpillarStartedSkating(bool applyInitVelocity)
	{
		// With a zero local position the caterpillar rides exactly on the agent.
		caterpillarTransform.parent = transform;
		caterpillarTransform.localPosition = UnityEngine.Vector3.zero;
		navMeshAgent.Stop();
		// Stop halts path following, and zeroing the velocity also clears any leftover momentum
		// before the optional push of 4 units per second along world +x.
		navMeshAgent.velocity = UnityEngine.Vector3.zero;
		if (applyInitVelocity)
		{
			navMeshAgent.velocity = UnityEngine.Vector3.right * 4f;
			StartCoroutine(rotationFollowThrough(30f));
		}
		// The camera target sits 5 units along +x, the same direction as the initial push.
		UnityEngine.Vector3 snappedPos = transform.position + UnityEngine.Vector3.right * 5f;
		UnityEngine.Camera.main.SendMessage("focusOn", snappedPos);
		caterpillarTransform.SendMessage("makeObjOfInterestNull");
		StartCoroutine(animationControl());
	}

	public virtual System.Collections.IEnumerator skateToPoint(UnityEngine.Vector3 worldPoint)
	{
		// Raising the shared ID cancels any earlier skateToPoint or rotationFollowThrough loop.
		skateToPointID++;
		int localCallID = skateToPointID;
		UnityEngine.Debug.Log("skateToPoint: " + worldPoint);
		// A shore target is moved to the last corner of a path towards it, and reaching it ends in
		// boardOff instead of a spin.
		boardingOff = isDestinationOnShore(worldPoint);
		if (boardingOff)
		{
			UnityEngine.AI.NavMeshPath navMeshPath = new UnityEngine.AI.NavMeshPath();
			navMeshAgent.CalculatePath(worldPoint, navMeshPath);
			worldPoint = navMeshPath.corners[navMeshPath.corners.Length - 1];
		}
		navMeshAgent.SetDestination(worldPoint);
		navMeshAgent.Resume();
		forceWalkAnim = true;
		// Matching the height makes the arrival test horizontal only.
		worldPoint.y = transform.position.y;
		float turnSpeed = 0;
		// Squared lengths are compared, so no square root is needed.
		while ((transform.position - worldPoint).sqrMagnitude > navMeshAgent.stoppingDistance * navMeshAgent.stoppingDistance && skateToPointID == localCallID)
		{
			UnityEngine.Vector3 toDestination = worldPoint - transform.position;
			UnityEngine.Vector3 forwardDirection = UnityEngine.Quaternion.AngleAxis(caterpillarTransform.eulerAngles.y, UnityEngine.Vector3.up) * UnityEngine.Vector3.forward;
			// The sign of the cross product's y tells which side the target is on: forward +z with
			// the target at +x gives y = -1, so crossValue = +1 and the caterpillar turns towards
			// +x.
			float crossValue = -UnityEngine.Mathf.Sign(UnityEngine.Vector3.Cross(toDestination, forwardDirection).y);
			turnSpeed += crossValue * 100f * UnityEngine.Time.deltaTime;
			// turnSpeed gains 100 degrees per second each second and loses 1% per frame; at 60 fps
			// the first frame gives 100/60 ≈ 1.67, then 1.65 after damping.
			turnSpeed *= 0.99f;
			caterpillarTransform.Rotate(0f, turnSpeed * UnityEngine.Time.deltaTime, 0f);
			yield return null;
		}
		// A call that has been superseded leaves the agent and the flags to its successor.
		if (skateToPointID == localCallID)
		{
			navMeshAgent.Stop();
			forceWalkAnim = false;
			if (boardingOff)
			{
				boardOff();
			}
			else
			{
				StartCoroutine(rotationFollowThrough(turnSpeed * 2f));
			}
		}
	}

	public virtual System.Collections.IEnumerator rotationFollowThrough(float delta)
	{
		// The ID is only read here, so the spin lasts until the next skateToPoint, boardOff or
		// lift-off; delta shrinks by 1% per frame but never reaches zero by itself.
		int localCallID = skateToPointID;
		gameData.SendMessage("caterpillarHadFun");
		while (skateToPointID == localCallID)
		{
			caterpillarTransform.Rotate(0f, delta * UnityEngine.Time.deltaTime, 0f);
			delta *= 0.99f;
			yield return null;
		}
	}

	public virtual System.Collections.IEnumerator animationControl()
	{
		int localID = ++animationControlID;
		// Squared speed of the previous frame, used to tell speeding up from coasting.
		float prevVelocity = navMeshAgent.velocity.sqrMagnitude;
		cAnimation["Walk"].speed = 4f;
		while (localID == animationControlID)
		{
			// Speeding up or being driven shows Walk, a squared speed of 1 or less shows Sit, and
			// coasting faster than that shows SnapToFloor.
			if (prevVelocity < navMeshAgent.velocity.sqrMagnitude || forceWalkAnim)
			{
				cAnimation.CrossFade("Walk", 0.2f);
			}
			else if (navMeshAgent.velocity.sqrMagnitude <= 1f)
			{
				cAnimation.CrossFade("Sit", 0.2f);
			}
			else
			{
				cAnimation.CrossFade("SnapToFloor", 0.2f);
			}
			prevVelocity = navMeshAgent.velocity.sqrMagnitude;
			yield return null;
		}
	}

	public virtual bool isDestinationOnShore(UnityEngine.Vector3 targetPos)
	{
		// The ray starts 1 unit above ground level at the target; a miss, or a first hit on any
		// object not named "Floor", returns false.
		targetPos.y = 1f;
		UnityEngine.Ray ray = new UnityEngine.Ray(targetPos, UnityEngine.Vector3.down);
		UnityEngine.RaycastHit raycastHit = default(UnityEngine.RaycastHit);
		return UnityEngine.Physics.Raycast(ray, out raycastHit) && raycastHit.collider.gameObject.name == "Floor";
	}

	public virtual void boardOff()
	{
		// Raising both IDs ends the animation loop and any skate or spin loop.
		animationControlID++;
		skateToPointID++;
		print("Boarding off");
		// The caterpillar is told to step off to a point 4 units along -x.
		UnityEngine.Vector3 boardOffPos = transform.position + UnityEngine.Vector3.left * 4f;
		caterpillarTransform.gameObject.SendMessage("boardOff", boardOffPos);
	}

	public virtual void caterpilarLiftOff()
	{
		// Lift-off re-enables this collider and cancels every loop the same way boardOff does.
		GetComponent<UnityEngine.Collider>().enabled = true;
		animationControlID++;
		skateToPointID++;
		navMeshAgent.Stop();
		UnityEngine.Debug.Log("caterpilarLiftOff");
	}
}
