/*
 * Runs the caterpillar's coroutines for being dragged by a touch, walking to and climbing into the
 * bed, lying in it, climbing back out, and waking up. Each generator class only stores its
 * arguments and the owning CaterpillarAI. Its GetEnumerator builds a fresh enumerator whose
 * MoveNext does one step per call and keeps its resume point in _state, where 1 means finished.
 * The coroutines coordinate through static state on CaterpillarAI, mainly currentActivity and
 * snapping, and several stages stop early when something else changes currentActivity. Other scene
 * objects are found by tag and told what happened through SendMessage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityScript.Lang;
using Boo.Lang.Runtime;

public partial class CaterpillarAI : MonoBehaviour
{
	/// <summary>
	/// Coroutine for dragging the caterpillar with a touch. Each enumeration gets its own
	/// LiftEnumerator, so per-drag values in its fields start fresh every time.
	/// </summary>
	internal sealed class LiftGenerator : Boo.Lang.GenericGenerator<object>
	{
		internal ArgumentTouch argumentTouch;

		internal CaterpillarAI caterpillar;

		public LiftGenerator(ArgumentTouch argumentTouch, CaterpillarAI self_)
		{
			this.argumentTouch = argumentTouch;
			this.caterpillar = self_;
		}

		public override IEnumerator<object> GetEnumerator()
		{
			return new CaterpillarAI.LiftGenerator.LiftEnumerator(this.argumentTouch, this.caterpillar);
		}

		/// <summary>
		/// All per-drag state lives in fields because MoveNext returns after every frame and has to
		/// pick up again with those values unchanged.
		/// </summary>
		internal sealed class LiftEnumerator : Boo.Lang.GenericGeneratorEnumerator<object>, System.Collections.IEnumerator
		{
			/// <summary>
			/// Horizontal screen bounds outside which the snap search is skipped. The margin is 15%
			/// of the screen height and is applied to both sides. For example, a 1920x1080 screen
			/// gives 162 and 1758.
			/// </summary>
			internal float leftEdge;

			internal float rightEdge;

			internal bool touchAtScreenEdge;

			internal GameObject bed;

			/// <summary>
			/// Recorded before activityChange("Lift") overwrites currentActivity. On release it
			/// decides whether the balloon ride resumes.
			/// </summary>
			internal bool wasFloatingOnBaloons;

			internal GameObject liftProjectionPlane;

			internal Collider liftProjectionPlaneCollider;

			/// <summary>
			/// Depth the projection plane eases toward. It is 0 unless the touch is near a snap
			/// point, in which case it is that point's z.
			/// </summary>
			internal float planeTargetZ;

			internal float targetYaw;

			internal float yawVelocity;

			internal float planeZVelocity;

			internal Ray ray;

			internal RaycastHit hit;

			/// <summary>
			/// Mask with only the LiftProjectionPlane layer set, so drag raycasts hit nothing but
			/// the plane.
			/// </summary>
			internal int layerMask;

			internal Vector3 grabPoint;

			internal Vector2 startTouchPosition;

			/// <summary>
			/// Height treated as fully lifted. It normalises liftBlend and sets the threshold for
			/// an animated descent.
			/// </summary>
			internal float liftHeight;

			/// <summary>
			/// Fraction from 0 to 1 of the pick-up ease. Once it reaches 1, the caterpillar follows
			/// the ray hit directly.
			/// </summary>
			internal float liftProgress;

			/// <summary>
			/// Floor reference for the drag. Its y is raised to a snap point's height while
			/// snapping, acts as the minimum height, and is the drop height on release.
			/// </summary>
			internal Vector3 basePosition;

			internal float liftBlend;

			/// <summary>
			/// Squared pixel radius, 22.5% of the screen height squared. It is compared with
			/// squared screen distances, so no square roots are needed.
			/// </summary>
			internal float snapRangeSqr;

			internal float snapDistanceSqr;

			internal float snapCloseness;

			internal int index;

			/// <summary>
			/// A value equal to the snapTransforms length is the marker for "no snap point
			/// selected".
			/// </summary>
			internal int snapIndex;

			/// <summary>
			/// Uses the same length marker. It remembers the last snapped point so that point gets
			/// exactly one "out of snap area" message when the touch moves away.
			/// </summary>
			internal int lastSnapIndex;

			internal Vector2 snapScreenPosition;

			internal Vector3 dropPosition;

			internal bool overWater;

			internal Vector3 descentStart;

			internal Vector3 descentDelta;

			internal float descentTime;

			internal float descentDuration;

			internal GameMusic gameMusic;

			internal Vector3 planePosition;

			internal Vector3 eulerAngles;

			internal Vector3 position;

			internal ArgumentTouch argumentTouch;

			internal CaterpillarAI caterpillar;

			public LiftEnumerator(ArgumentTouch argumentTouch, CaterpillarAI self_)
			{
				this.argumentTouch = argumentTouch;
				this.caterpillar = self_;
			}

			/// <summary>
			/// State 1 means finished, 2 resumes the per-frame drag, and 3 resumes the descent. Any
			/// other value is the first call and runs the setup below before handling that same
			/// frame.
			/// </summary>
			public override bool MoveNext()
			{
				// Read before the switch so that resuming in state 3 skips the drag handling and
				// goes straight to the descent tween.
				bool descending = this._state == 3;
				bool snappedOn = false;
				switch (this._state)
				{
					case 1:
						return false;
					case 2:
					case 3:
						break;
					default:
						// First call: make the camera the object to look at, tell the camera a
						// drag started, and tell any leaf boat or skate agent the caterpillar
						// lifted off.
						CaterpillarAI.snapping = false;
						this.caterpillar.objectOfInterest = Camera.main.transform;
						this.caterpillar.StartCoroutine(this.caterpillar.lookAtObjectOfInterest(this.caterpillar.objectOfInterest));
						Camera.main.SendMessage("draggingCaterpillar", this.argumentTouch);
						this.leftEdge = Screen.height * 0.15f;
						this.rightEdge = Screen.width - this.leftEdge;
						this.touchAtScreenEdge = false;
						this.bed = GameObject.FindGameObjectWithTag("Bed");
						this.bed.GetComponent<Collider>().enabled = true;
						if (this.caterpillar.leafBoat != null)
						{
							this.caterpillar.leafBoat.SendMessage("caterpilarLiftOff");
						}
						if (this.caterpillar.skateAgent != null)
						{
							this.caterpillar.skateAgent.SendMessage("caterpilarLiftOff");
						}
						this.caterpillar.gameObject.SendMessage("switchShadows", true);
						this.wasFloatingOnBaloons = false;
						if (CaterpillarAI.currentActivity == "FloatingOnBaloons")
						{
							this.wasFloatingOnBaloons = true;
						}
						// Detaching from the parent and disabling the collider and NavMeshAgent
						// lets this code set the transform directly every frame without the agent
						// moving it back.
						this.caterpillar.activityChange("Lift");
						this.caterpillar.isInBed = false;
						this.caterpillar.transform.parent = null;
						this.caterpillar.caterpillarCollider.enabled = false;
						this.caterpillar.navMeshAgent.enabled = false;
						this.liftProjectionPlane = GameObject.FindGameObjectWithTag("LiftProjectionPlane");
						this.liftProjectionPlaneCollider = this.liftProjectionPlane.GetComponent<Collider>();
						this.liftProjectionPlaneCollider.enabled = true;
						// The plane is moved to the caterpillar's depth so the first raycasts land
						// at its current z.
						this.planePosition = this.liftProjectionPlane.transform.position;
						this.planePosition.z = this.caterpillar.transform.position.z;
						this.liftProjectionPlane.transform.position = this.planePosition;
						this.planeTargetZ = 0f;
						// Picks the side-facing yaw (90 or 270) on the same half of the circle as
						// the current yaw. For example, a yaw of 120 gives 90 and a yaw of 200
						// gives 270.
						this.targetYaw = (this.caterpillar.transform.localEulerAngles.y <= 180f) ? 90f : 270f;
						this.yawVelocity = 0f;
						this.planeZVelocity = 0f;
						this.ray = default(Ray);
						this.hit = default(RaycastHit);
						this.layerMask = 1 << LayerMask.NameToLayer("LiftProjectionPlane");
						this.grabPoint = this.caterpillar.transform.position;
						this.ray = Camera.main.ScreenPointToRay(this.argumentTouch.touch.position);
						if (Physics.Raycast(this.ray, out this.hit, 100f, this.layerMask))
						{
							this.grabPoint = this.hit.point;
						}
						this.startTouchPosition = this.argumentTouch.touch.position;
						this.liftHeight = 1.5f;
						this.liftProgress = 0f;
						this.basePosition = this.caterpillar.transform.position;
						// A caterpillar lifted off balloons is already in the air. So the base
						// drops to the floor and liftProgress starts at 1, and it follows the
						// touch at once instead of easing up.
						if (this.wasFloatingOnBaloons)
						{
							this.basePosition.y = 0f;
							this.liftProgress = 1f;
						}
						this.liftBlend = 0f;
						this.caterpillar.caterpillarAnimation.Blend("Lift", this.liftBlend, 0f);
						this.snapRangeSqr = Screen.height * 0.225f;
						this.snapRangeSqr *= this.snapRangeSqr;
						this.snapDistanceSqr = default(float);
						this.snapCloseness = default(float);
						this.index = 0;
						// Both start at the "none" marker.
						this.snapIndex = this.caterpillar.snapTransforms.get_length();
						this.lastSnapIndex = this.caterpillar.snapTransforms.get_length();
						break;
				}

				if (!descending)
				{
					// While the touch has not ended, each frame clears the snap target, casts the
					// touch ray onto the plane, and moves the caterpillar according to the hit.
					if (this.argumentTouch.touch.phase != TouchPhase.Ended)
					{
						this.planeTargetZ = 0f;
						this.snapIndex = this.caterpillar.snapTransforms.get_length();
						this.ray = Camera.main.ScreenPointToRay(this.argumentTouch.touch.position);
						if (Physics.Raycast(this.ray, out this.hit, 100f, this.layerMask))
						{
							// Pick-up phase. Progress grows with the squared screen drag divided
							// by snapRangeSqr, and the offset from basePosition is then passed to
							// Tween.Linear with time sqrt(progress) and duration 1. On a
							// 1000-pixel-tall screen, a 112.5-pixel drag gives progress 0.25 and
							// tween time 0.5.
							if (this.liftProgress < 1f && !this.caterpillar.isSnappedToPoint)
							{
								this.liftProgress = Mathf.Clamp((this.startTouchPosition - this.argumentTouch.touch.position).sqrMagnitude / this.snapRangeSqr, 0f, 1f);
								this.caterpillar.transform.position = (this.hit.point - this.basePosition) * this.liftProgress + this.basePosition;
								this.caterpillar.transform.position = Tween.Linear(Mathf.Sqrt(this.liftProgress), this.basePosition, this.caterpillar.transform.position - this.basePosition, 1f);
								this.liftBlend = Mathf.Clamp((this.caterpillar.transform.position.y - this.basePosition.y) / (this.liftHeight - this.basePosition.y), 0f, 1f);
							}
							else
							{
								// After pick-up, or while already snapped to a point, the
								// caterpillar sits on the ray hit and a snap search decides its
								// final position and pose.
								this.caterpillar.transform.position = this.hit.point;
								this.caterpillar.caterpillarAnimation.CrossFade("SnapToFloor");
								this.snapScreenPosition = default(Vector2);
								// Near either horizontal edge no snap point is considered, so the
								// caterpillar stays free.
								this.touchAtScreenEdge = this.argumentTouch.touch.position.x < this.leftEdge || this.argumentTouch.touch.position.x > this.rightEdge;
								if (!this.touchAtScreenEdge)
								{
									this.index = 0;
									// The first point in array order within range wins, not the
									// nearest one. Setting index to the length ends the loop after
									// the increment.
									while (this.index < this.caterpillar.snapTransforms.get_length())
									{
										this.snapScreenPosition = Camera.main.WorldToScreenPoint(this.caterpillar.snapTransforms[this.index].position);
										this.snapDistanceSqr = (this.snapScreenPosition - this.argumentTouch.touch.position).sqrMagnitude;
										if (this.snapDistanceSqr < this.snapRangeSqr)
										{
											this.planeTargetZ = this.caterpillar.snapTransforms[this.index].position.z;
											this.snapIndex = this.index;
											this.index = this.caterpillar.snapTransforms.get_length();
											// Closeness is 1 at the snap point and 0 at the edge
											// of the range. For example, a squared distance of a
											// quarter of the range gives 0.75.
											this.snapCloseness = Mathf.Clamp(1f - this.snapDistanceSqr / this.snapRangeSqr, 0f, 1f);
										}
										this.index++;
									}
								}
								// No snap target this frame. The base returns to the floor, the
								// plane eases back toward z 0 over 0.2 s, the lift pose follows
								// the height, and the previously snapped point is told once that
								// it was left.
								if (this.snapIndex >= this.caterpillar.snapTransforms.get_length())
								{
									CaterpillarAI.snapping = false;
									this.basePosition.y = 0f;
									this.planePosition = this.liftProjectionPlane.transform.position;
									this.planePosition.z = Mathf.SmoothDamp(this.liftProjectionPlane.transform.position.z, this.planeTargetZ, ref this.planeZVelocity, 0.2f);
									this.liftProjectionPlane.transform.position = this.planePosition;
									this.liftBlend = Mathf.Clamp(this.caterpillar.transform.position.y / this.liftHeight, 0f, 1f);
									this.targetYaw = (this.caterpillar.transform.localEulerAngles.y <= 180f) ? 90f : 270f;
									if (this.lastSnapIndex < this.caterpillar.snapTransforms.get_length())
									{
										this.caterpillar.snapTransforms[this.lastSnapIndex].SendMessage("caterpillarIsOutOfSnapArea", SendMessageOptions.DontRequireReceiver);
										this.lastSnapIndex = this.caterpillar.snapTransforms.get_length();
									}
								}
								else
								{
									// Snapping. The position is tweened from the hit toward the
									// snap point by sqrt(closeness), and the base is raised to the
									// point's height. The plane eases to the point's depth faster,
									// over 0.1 s. The lift pose is dropped when the touch is lower
									// on screen than the point. snapScreenPosition still holds the
									// chosen point, because the loop stopped on it.
									CaterpillarAI.snapping = true;
									this.caterpillar.transform.position = Tween.Linear(Mathf.Sqrt(this.snapCloseness), this.hit.point, this.caterpillar.snapTransforms[this.snapIndex].position - this.hit.point, 1f);
									this.basePosition.y = this.caterpillar.snapTransforms[this.snapIndex].position.y;
									this.caterpillar.caterpillarAnimation.CrossFade(this.caterpillar.snapAnimationNames[this.snapIndex]);
									this.planePosition = this.liftProjectionPlane.transform.position;
									this.planePosition.z = Mathf.SmoothDamp(this.liftProjectionPlane.transform.position.z, this.planeTargetZ, ref this.planeZVelocity, 0.1f);
									this.liftProjectionPlane.transform.position = this.planePosition;
									if (this.snapScreenPosition.y > this.argumentTouch.touch.position.y)
									{
										this.liftBlend = 0f;
									}
									else
									{
										this.liftBlend = 1f - this.snapCloseness;
									}
									this.targetYaw = this.caterpillar.snapTransforms[this.snapIndex].eulerAngles.y;
									this.lastSnapIndex = this.snapIndex;
								}
								// Keeps the caterpillar from sinking below the floor or the height
								// of the snap point it is near.
								if (this.caterpillar.transform.position.y < this.basePosition.y)
								{
									this.position = this.caterpillar.transform.position;
									this.position.y = this.basePosition.y;
									this.caterpillar.transform.position = this.position;
								}
								this.eulerAngles = this.caterpillar.transform.eulerAngles;
								this.eulerAngles.y = Mathf.SmoothDampAngle(this.caterpillar.transform.eulerAngles.y, this.targetYaw, ref this.yawVelocity, 0.3f);
								this.caterpillar.transform.eulerAngles = this.eulerAngles;
							}
							// Squaring twice raises liftBlend to the fourth power, so 0.5 becomes
							// 0.0625 and the lift animation stays weak until the caterpillar is
							// nearly at full height.
							this.liftBlend *= this.liftBlend;
							this.liftBlend *= this.liftBlend;
							this.caterpillar.caterpillarAnimation.Blend("Lift", this.liftBlend, 0f);
						}
						// Floor clamp at y 0. It applies on every drag frame, including pick-up.
						if (this.caterpillar.transform.position.y < 0f)
						{
							this.position = this.caterpillar.transform.position;
							this.position.y = 0f;
							this.caterpillar.transform.position = this.position;
						}
						// State 2 brings the next frame back into the drag branch.
						return this.YieldDefault(2);
					}

					// Touch ended: release the caterpillar.
					this.caterpillar.objectOfInterest = null;
					CaterpillarAI.snapping = false;
					// If the caterpillar was taken off balloons and still has some, 3 or more
					// resume floating and 1 or 2 start a descent. The enumeration then ends at
					// once, without the drop, the landing or the music step.
					if (this.wasFloatingOnBaloons && this.caterpillar.numberOfFloatingBaloons > 0)
					{
						if (this.caterpillar.numberOfFloatingBaloons >= 3)
						{
							this.caterpillar.StartCoroutine(this.caterpillar.floatOnBaloons(this.caterpillar.numberOfFloatingBaloons));
						}
						else
						{
							this.caterpillar.StartCoroutine(this.caterpillar.descend(true));
						}
						this.caterpillar.caterpillarAnimation.Stop("Lift");
						this.caterpillar.caterpillarAnimation.Blend("Lift", 0f, 0f);
						this.caterpillar.caterpillarCollider.enabled = true;
						this.liftProjectionPlaneCollider.enabled = false;
						this.caterpillar.isSnappedToPoint = false;
						return false;
					}
					// Released over a snap point: placed exactly on it and notified. snappedOn
					// stops the floor landing below.
					if (this.snapIndex < this.caterpillar.snapTransforms.get_length())
					{
						this.caterpillar.transform.position = this.caterpillar.snapTransforms[this.snapIndex].position;
						this.caterpillar.transform.eulerAngles = this.caterpillar.snapTransforms[this.snapIndex].eulerAngles;
						this.caterpillar.caterpillarAnimation.Stop("Lift");
						this.caterpillar.caterpillarAnimation.Blend("Lift", 0f, 0f);
						this.caterpillar.caterpillarCollider.enabled = true;
						this.liftProjectionPlaneCollider.enabled = false;
						this.caterpillar.snapTransforms[this.snapIndex].SendMessage("caterpillarSnappedOn");
						this.caterpillar.isSnappedToPoint = true;
						snappedOn = true;
					}
					else
					{
						// Free drop straight down to the base height, or to a shore drop-off point
						// when the caterpillar is over water.
						this.dropPosition = this.caterpillar.transform.position;
						this.dropPosition.y = this.basePosition.y;
						this.overWater = this.caterpillar.isPosOverObjectWithTag(this.caterpillar.transform.position, "Water");
						if (this.overWater)
						{
							this.dropPosition = this.caterpillar.findClosestShoreDropOffPos(this.caterpillar.transform.position);
						}
						// Only drops from above a third of liftHeight (0.495 with 1.5) are
						// animated. Lower ones land at once. The duration is 0.15 s per unit of
						// height, so a drop from 1.5 to 0 takes 0.225 s. The time starts at one
						// deltaTime, so the first frame is already a step in.
						if (this.caterpillar.transform.position.y > this.liftHeight * 0.33f)
						{
							this.descentStart = this.caterpillar.transform.position;
							this.descentDelta = this.dropPosition - this.descentStart;
							this.descentTime = Time.deltaTime;
							this.descentDuration = Mathf.Abs(this.descentDelta.y * 0.15f);
							descending = true;
						}
					}
				}

				// Runs on the release frame and on every resume in state 3. x and z follow QuadOut
				// while y is overwritten with QuadInOut, and the lift pose follows the height.
				if (descending && this.descentTime < this.descentDuration)
				{
					this.caterpillar.transform.position = Tween.QuadOut(this.descentTime, this.descentStart, this.descentDelta, this.descentDuration);
					this.position = this.caterpillar.transform.position;
					this.position.y = Tween.QuadInOut(this.descentTime, this.descentStart.y, this.descentDelta.y, this.descentDuration);
					this.caterpillar.transform.position = this.position;
					this.liftBlend = Mathf.Clamp(this.caterpillar.transform.position.y / this.liftHeight, 0f, 1f);
					this.caterpillar.caterpillarAnimation.Blend("Lift", this.liftBlend, 0f);
					this.descentTime += Time.deltaTime;
					return this.YieldDefault(3);
				}

				// Landing after a descent or a low drop. Collider on, plane collider off, and the
				// caterpillar no longer counts as snapped.
				if (!snappedOn)
				{
					this.caterpillar.transform.position = this.dropPosition;
					this.caterpillar.caterpillarAnimation.Stop("Lift");
					this.caterpillar.caterpillarAnimation.Blend("Lift", 0f, 0f);
					this.caterpillar.caterpillarCollider.enabled = true;
					this.liftProjectionPlaneCollider.enabled = false;
					this.caterpillar.isSnappedToPoint = false;
					// On ice, the skate agent (taken from the object tagged LeafBoat if none is
					// set) is moved under the caterpillar at its own height and skating starts.
					// Otherwise navigation is re-enabled and the next activity is chosen.
					if (this.caterpillar.isPosOverObjectWithTag(this.caterpillar.transform.position, "Ice"))
					{
						if (this.caterpillar.skateAgent == null)
						{
							this.caterpillar.skateAgent = GameObject.FindGameObjectWithTag("LeafBoat");
						}
						this.caterpillar.skateAgent.transform.position = new Vector3(this.caterpillar.transform.position.x, this.caterpillar.skateAgent.transform.position.y, this.caterpillar.transform.position.z);
						this.caterpillar.activityChange("IceSkating");
						this.caterpillar.skateAgent.SendMessage("caterpillarStartedSkating", false);
						this.caterpillar.gameObject.SendMessage("changeShadowPos", -0.3f);
					}
					else
					{
						this.caterpillar.navMeshAgent.enabled = true;
						CaterpillarAI.currentActivity = "Nothing";
						this.caterpillar.checkForNextActivity();
					}
				}

				// Both the snapped and dropped paths reach this. Generic music starts unless the
				// topmost parent is tagged LeafBoat or the caterpillar is lying in bed.
				if (ObjectFinding.FindTopParent(this.caterpillar.transform).gameObject.tag != "LeafBoat" && CaterpillarAI.currentActivity != "LayingInBed")
				{
					this.gameMusic = Camera.main.GetComponent<GameMusic>();
					this.caterpillar.StartCoroutine(this.gameMusic.playMusic(AmbientMusic.Generic, 0f));
				}
				// Leaves the enumerator in state 1, which the switch treats as finished.
				this.YieldDefault(1);
				return false;
			}
		}
	}

	/// <summary>
	/// Coroutine that walks the caterpillar to the nearest boarding point of the given bed, climbs
	/// it to the sleeping spot, sits it down, and then either puts it to sleep or has it refused.
	/// </summary>
	[System.Serializable]
	internal sealed class WalkToBedGenerator : Boo.Lang.GenericGenerator<WaitForSeconds>
	{
		internal TreeTrunkBed bedScript;

		internal CaterpillarAI caterpillar;

		public WalkToBedGenerator(TreeTrunkBed bedScript, CaterpillarAI self_)
		{
			this.bedScript = bedScript;
			this.caterpillar = self_;
		}

		public override IEnumerator<WaitForSeconds> GetEnumerator()
		{
			return new CaterpillarAI.WalkToBedGenerator.WalkToBedEnumerator(this.bedScript, this.caterpillar);
		}

		[System.Serializable]
		internal sealed class WalkToBedEnumerator : Boo.Lang.GenericGeneratorEnumerator<WaitForSeconds>, System.Collections.IEnumerator
		{
			internal Vector3 boardingPosition;

			internal float closestDistance;

			internal Transform boardingTransform;

			internal float distance;

			internal Vector3 sleepingPosition;

			internal Vector3 savedEulerAngles;

			internal float targetYaw;

			internal Vector3 climbStart;

			internal Vector3 climbDelta;

			internal float climbTime;

			internal float climbDuration;

			internal int index;

			internal Transform[] boardingTransforms;

			internal int boardingCount;

			internal float pitch;

			internal Vector3 eulerAngles;

			internal TreeTrunkBed bedScript;

			internal CaterpillarAI caterpillar;

			public WalkToBedEnumerator(TreeTrunkBed bedScript, CaterpillarAI self_)
			{
				this.bedScript = bedScript;
				this.caterpillar = self_;
			}

			/// <summary>
			/// Stage 2 polls the walk every 0.1 s, 3 climbs frame by frame, 4 levels the pitch and
			/// sits, 5 decides on sleep, and 6 finishes. Any stage from 2 to 6 can be resumed. Any
			/// other value except 1 starts from the top. Setting the local stage lets a step that
			/// need not wait fall through into the next one in the same call.
			/// </summary>
			public override bool MoveNext()
			{
				int stage = this._state;
				if (stage == 1)
				{
					return false;
				}
				if (stage < 2 || stage > 6)
				{
					// Does nothing and ends if the caterpillar is already busy with any of these
					// activities.
					if (CaterpillarAI.currentActivity == "NavigatingToBed" || CaterpillarAI.currentActivity == "Sleeping" || CaterpillarAI.currentActivity == "Eating" || CaterpillarAI.currentActivity == "DND" || CaterpillarAI.currentActivity == "HangingOnVine" || CaterpillarAI.currentActivity == "SittingOnChair" || CaterpillarAI.currentActivity == "FloatingOnLeaf" || CaterpillarAI.currentActivity == "IceSkating" || CaterpillarAI.currentActivity == "FloatingOnBaloons")
					{
						return false;
					}
					this.caterpillar.activityChange("NavigatingToBed");
					this.boardingPosition = default(Vector3);
					// Nearest boarding transform by squared distance. With an empty array the loop
					// never runs and boardingPosition stays at Vector3.zero.
					this.closestDistance = float.PositiveInfinity;
					this.index = 0;
					this.boardingTransforms = this.bedScript.caterpillarBoardingTransforms;
					this.boardingCount = this.boardingTransforms.Length;
					while (this.index < this.boardingCount)
					{
						this.distance = (this.caterpillar.transform.position - this.boardingTransforms[this.index].position).sqrMagnitude;
						if (this.distance < this.closestDistance)
						{
							this.boardingPosition = this.boardingTransforms[this.index].position;
							this.closestDistance = this.distance;
						}
						this.index++;
					}
					Camera.main.SendMessage("setCameraFollowUltimateTarget", this.boardingPosition);
					this.sleepingPosition = this.bedScript.caterpillarSleepingTransform.position;
					this.caterpillar.walkToPoint(this.boardingPosition);
					Camera.main.SendMessage("followCaterpillar");
					stage = 2;
				}
				if (stage == 2)
				{
					// While still walking and still navigating, check again in 0.1 s. Any other
					// activity set meanwhile ends the coroutine.
					if (!this.caterpillar.walkToDestinationReached && CaterpillarAI.currentActivity == "NavigatingToBed")
					{
						return this.Yield(2, new WaitForSeconds(0.1f));
					}
					if (CaterpillarAI.currentActivity != "NavigatingToBed")
					{
						return false;
					}
					Camera.main.SendMessage("stopFollowingCaterpillar");
					// LookAt is used only to measure the yaw toward the sleeping spot. The saved
					// angles are restored at once so smoothTurn can do the actual turning.
					this.savedEulerAngles = this.caterpillar.transform.localEulerAngles;
					this.targetYaw = default(float);
					this.caterpillar.transform.LookAt(this.sleepingPosition);
					this.targetYaw = this.caterpillar.transform.localEulerAngles.y;
					this.caterpillar.transform.localEulerAngles = this.savedEulerAngles;
					this.caterpillar.navMeshAgent.enabled = false;
					this.climbStart = this.boardingPosition;
					this.climbDelta = this.sleepingPosition - this.climbStart;
					// Climb from the boarding point to the sleeping spot, linear over 1.5 s,
					// starting one frame in.
					this.climbTime = Time.deltaTime;
					this.climbDuration = 1.5f;
					this.caterpillar.activityChange("DND");
					this.caterpillar.StartCoroutine(this.caterpillar.smoothTurn(this.targetYaw, this.caterpillar.runSpeed));
					this.caterpillar.caterpillarAnimation.CrossFade("ClimbToBed", 0.2f);
					this.caterpillar.headTransform.localEulerAngles = Vector3.zero;
					stage = 3;
				}
				if (stage == 3)
				{
					// Advances the climb each frame while the activity is still DND. If it changes
					// mid-climb, the coroutine waits 1.1 s and goes to stage 6, which only does
					// something when the caterpillar is lying in bed.
					if (this.climbTime < this.climbDuration && CaterpillarAI.currentActivity == "DND")
					{
						this.caterpillar.transform.position = Tween.Linear(this.climbTime, this.climbStart, this.climbDelta, this.climbDuration);
						this.climbTime += Time.deltaTime;
						return this.YieldDefault(3);
					}
					if (CaterpillarAI.currentActivity != "DND")
					{
						return this.Yield(6, new WaitForSeconds(1.1f));
					}
					// The bed collider stays off while the caterpillar is in bed. LeaveBed
					// switches it back on.
					this.bedScript.enableCollider(false);
					this.caterpillar.caterpillarAnimation.CrossFade("Walk", 0.2f);
					this.caterpillar.StartCoroutine(this.caterpillar.smoothTurn(this.bedScript.caterpillarSleepingTransform.eulerAngles.y, this.caterpillar.runSpeed));
					return this.Yield(4, new WaitForSeconds(0.2f));
				}
				if (stage == 4)
				{
					this.pitch = 0f;
					this.eulerAngles = this.caterpillar.transform.localEulerAngles;
					this.eulerAngles.x = this.pitch;
					this.caterpillar.transform.localEulerAngles = this.eulerAngles;
					this.caterpillar.caterpillarAnimation.CrossFade("Sit", 0.5f);
					return this.Yield(5, new WaitForSeconds(0.2f));
				}
				if (stage == 5)
				{
					this.caterpillar.isInBed = true;
					// The sleep flag decides the outcome. Either it sleeps and gets stage 6's
					// particles and music, or a refusal coroutine starts and the progress bar
					// wobbles. In both cases isInBed is already true.
					if (GameData.caterpillarIsReadyToSleep)
					{
						this.caterpillar.caterpillarAnimation.CrossFade("Sleep", 1.1f);
						this.caterpillar.activityChange("LayingInBed");
						this.caterpillar.headTransform.localEulerAngles = Vector3.zero;
					}
					else
					{
						this.caterpillar.StartCoroutine(this.caterpillar.leafPutOffSleepingCaterpillar());
						GameObject.FindGameObjectWithTag("GameData").SendMessage("wobbleProgressBar");
						return false;
					}
					return this.Yield(6, new WaitForSeconds(1.1f));
				}
				// Final stage: sleep particles 0.85 units above the head, and sleep music.
				if (CaterpillarAI.currentActivity == "LayingInBed")
				{
					this.caterpillar.isSnappedToPoint = true;
					this.caterpillar.sleepParticles = UnityEngine.Object.Instantiate<GameObject>(this.caterpillar.sleepParticlesPrefab, this.caterpillar.headTransform.position + new Vector3(0f, 0.85f, 0f), Quaternion.identity);
					Camera.main.SendMessage("playSleepMusic", 3f);
				}
				this.YieldDefault(1);
				return false;
			}
		}
	}

	/// <summary>
	/// Coroutine that puts the caterpillar straight into the bed state without walking there.
	/// </summary>
	[System.Serializable]
	internal sealed class LieInBedGenerator : Boo.Lang.GenericGenerator<WaitForSeconds>
	{
		internal CaterpillarAI caterpillar;

		public LieInBedGenerator(CaterpillarAI self_)
		{
			this.caterpillar = self_;
		}

		public override IEnumerator<WaitForSeconds> GetEnumerator()
		{
			return new CaterpillarAI.LieInBedGenerator.LieInBedEnumerator(this.caterpillar);
		}

		[System.Serializable]
		internal sealed class LieInBedEnumerator : Boo.Lang.GenericGeneratorEnumerator<WaitForSeconds>, System.Collections.IEnumerator
		{
			internal TreeTrunkBed bed;

			internal CaterpillarAI caterpillar;

			public LieInBedEnumerator(CaterpillarAI self_)
			{
				this.caterpillar = self_;
			}

			/// <summary>
			/// The first call sets the in-bed state and turns off the bed collider. If the
			/// caterpillar is ready to sleep, sleep music starts and particles follow after 0.5 s.
			/// Otherwise it is refused the same way as after walking to bed.
			/// </summary>
			public override bool MoveNext()
			{
				switch (this._state)
				{
					case 1:
						return false;
					case 2:
						// Checked again because the activity may change during the 0.5 s wait.
						if (CaterpillarAI.currentActivity == "LayingInBed" || CaterpillarAI.currentActivity == "Sleeping")
						{
							this.caterpillar.sleepParticles = UnityEngine.Object.Instantiate<GameObject>(this.caterpillar.sleepParticlesPrefab, this.caterpillar.headTransform.position + new Vector3(0f, 0.85f, 0f), Quaternion.identity);
						}
						break;
					default:
						this.caterpillar.isInBed = true;
						this.caterpillar.activityChange("LayingInBed");
						this.caterpillar.headTransform.localEulerAngles = Vector3.zero;
						this.bed = GameObject.FindGameObjectWithTag("Bed").GetComponent<TreeTrunkBed>();
						this.bed.enableCollider(false);
						if (GameData.caterpillarIsReadyToSleep)
						{
							Camera.main.SendMessage("playSleepMusic", 3f);
							return this.Yield(2, new WaitForSeconds(0.5f));
						}
						GameObject.FindGameObjectWithTag("GameData").SendMessage("wobbleProgressBar");
						this.caterpillar.StartCoroutine(this.caterpillar.leafPutOffSleepingCaterpillar());
						break;
				}
				this.YieldDefault(1);
				return false;
			}
		}
	}

	/// <summary>
	/// Coroutine that climbs the caterpillar off the bed at the boarding point nearest to target
	/// and then sends it walking to target.
	/// </summary>
	[System.Serializable]
	internal sealed class LeaveBedGenerator : Boo.Lang.GenericGenerator<WaitForSeconds>
	{
		internal Vector3 target;

		internal CaterpillarAI caterpillar;

		public LeaveBedGenerator(Vector3 target, CaterpillarAI self_)
		{
			this.target = target;
			this.caterpillar = self_;
		}

		public override IEnumerator<WaitForSeconds> GetEnumerator()
		{
			return new CaterpillarAI.LeaveBedGenerator.LeaveBedEnumerator(this.target, this.caterpillar);
		}

		[System.Serializable]
		internal sealed class LeaveBedEnumerator : Boo.Lang.GenericGeneratorEnumerator<WaitForSeconds>, System.Collections.IEnumerator
		{
			internal bool wasLayingInBed;

			internal TreeTrunkBed bed;

			internal Vector3 sleepingPosition;

			internal Vector3 exitPosition;

			internal float closestDistance;

			internal Transform exitTransform;

			internal float distance;

			internal Vector3 savedEulerAngles;

			internal float targetYaw;

			internal Vector3 climbStart;

			internal Vector3 climbDelta;

			internal float climbTime;

			internal float climbDuration;

			internal int index;

			internal Transform[] boardingTransforms;

			internal int boardingCount;

			internal Vector3 target;

			internal CaterpillarAI caterpillar;

			public LeaveBedEnumerator(Vector3 target, CaterpillarAI self_)
			{
				this.target = target;
				this.caterpillar = self_;
			}

			/// <summary>
			/// Stage 2 turns toward the exit, 3 starts the climb, and 4 continues it each frame.
			/// Resuming at 2 or 3 ends at once if the activity is no longer DND. Any value other
			/// than 1 to 4 is the first call.
			/// </summary>
			public override bool MoveNext()
			{
				int stage = this._state;
				if (stage == 1)
				{
					return false;
				}
				if ((stage == 2 || stage == 3) && CaterpillarAI.currentActivity != "DND")
				{
					return false;
				}
				if (stage < 2 || stage > 4)
				{
					// Stop the sleep particles and switch to generic music. Whether the
					// caterpillar was lying down is recorded before activityChange overwrites it.
					if (this.caterpillar.sleepParticles != null)
					{
						this.caterpillar.sleepParticles.SendMessage("die");
					}
					Camera.main.SendMessage("playGenericMusic", 2f);
					this.wasLayingInBed = false;
					if (CaterpillarAI.currentActivity == "LayingInBed")
					{
						this.wasLayingInBed = true;
					}
					this.caterpillar.activityChange("DND");
					this.bed = GameObject.FindGameObjectWithTag("Bed").GetComponent<TreeTrunkBed>();
					this.sleepingPosition = this.bed.caterpillarSleepingTransform.position;
					this.exitPosition = default(Vector3);
					this.closestDistance = float.PositiveInfinity;
					this.index = 0;
					this.boardingTransforms = this.bed.caterpillarBoardingTransforms;
					this.boardingCount = this.boardingTransforms.Length;
					// The exit is chosen by distance to target, not to the caterpillar, so it
					// leaves on the side it is heading toward.
					while (this.index < this.boardingCount)
					{
						this.distance = (this.target - this.boardingTransforms[this.index].position).sqrMagnitude;
						if (this.distance < this.closestDistance)
						{
							this.exitPosition = this.boardingTransforms[this.index].position;
							this.closestDistance = this.distance;
						}
						this.index++;
					}
					// Only a lying caterpillar first sits up and waits 0.8 s. One already sitting
					// goes straight on.
					if (this.wasLayingInBed)
					{
						this.caterpillar.caterpillarAnimation.CrossFade("Sit", 1.1f);
						return this.Yield(2, new WaitForSeconds(0.8f));
					}
					stage = 2;
				}
				if (stage == 2)
				{
					this.caterpillar.caterpillarAnimation.CrossFade("Walk", 0.5f);
					// Measures the yaw toward the exit point with LookAt, restores the angles, and
					// lets smoothTurn rotate. It waits 0.5 s only after lying down.
					this.savedEulerAngles = this.caterpillar.transform.localEulerAngles;
					this.targetYaw = default(float);
					this.caterpillar.transform.LookAt(this.exitPosition);
					this.targetYaw = this.caterpillar.transform.localEulerAngles.y;
					this.caterpillar.transform.localEulerAngles = this.savedEulerAngles;
					this.caterpillar.StartCoroutine(this.caterpillar.smoothTurn(this.targetYaw, this.caterpillar.runSpeed));
					if (this.wasLayingInBed)
					{
						return this.Yield(3, new WaitForSeconds(0.5f));
					}
					stage = 3;
				}
				if (stage == 3)
				{
					// Climb setup runs once. Resumes in state 4 skip it and only advance the tween
					// below.
					this.climbStart = this.sleepingPosition;
					this.climbDelta = this.exitPosition - this.sleepingPosition;
					this.climbTime = Time.deltaTime;
					this.climbDuration = 1.5f;
					this.caterpillar.caterpillarAnimation.CrossFade("ClimbOffBed");
				}
				// Linear climb from the sleeping spot to the exit over 1.5 s, stopping early if
				// the activity leaves DND.
				if (this.climbTime < this.climbDuration && CaterpillarAI.currentActivity == "DND")
				{
					this.caterpillar.transform.position = Tween.Linear(this.climbTime, this.climbStart, this.climbDelta, this.climbDuration);
					this.climbTime += Time.deltaTime;
					return this.YieldDefault(4);
				}
				// Floor navigation toward target is handed over only if nothing changed the
				// activity during the climb. The bed collider is turned back on either way.
				if (CaterpillarAI.currentActivity == "DND")
				{
					this.caterpillar.activityChange("NavigatingOnFloor");
					this.caterpillar.isSnappedToPoint = false;
					this.caterpillar.navMeshAgent.enabled = true;
					this.caterpillar.isInBed = false;
					this.caterpillar.tappedOnFloor(this.target);
				}
				this.bed.enableCollider(true);
				this.YieldDefault(1);
				return false;
			}
		}
	}

	/// <summary>
	/// Coroutine that wakes the caterpillar: stops the sleep particles, sits it up over 0.7 s, then
	/// starts the sit coroutine and slides both progress bars in.
	/// </summary>
	[System.Serializable]
	internal sealed class WakeUpGenerator : Boo.Lang.GenericGenerator<WaitForSeconds>
	{
		internal CaterpillarAI caterpillar;

		public WakeUpGenerator(CaterpillarAI self_)
		{
			this.caterpillar = self_;
		}

		public override IEnumerator<WaitForSeconds> GetEnumerator()
		{
			return new CaterpillarAI.WakeUpGenerator.WakeUpEnumerator(this.caterpillar);
		}

		[System.Serializable]
		internal sealed class WakeUpEnumerator : Boo.Lang.GenericGeneratorEnumerator<WaitForSeconds>, System.Collections.IEnumerator
		{
			internal CaterpillarAI caterpillar;

			public WakeUpEnumerator(CaterpillarAI self_)
			{
				this.caterpillar = self_;
			}

			public override bool MoveNext()
			{
				switch (this._state)
				{
					case 1:
						return false;
					case 2:
						this.caterpillar.StartCoroutine(this.caterpillar.sit());
						GameObject.FindGameObjectWithTag("GameData").SendMessage("slideInBothProgressBars");
						break;
					default:
						if (this.caterpillar.sleepParticles != null)
						{
							this.caterpillar.sleepParticles.SendMessage("die");
						}
						this.caterpillar.activityChange("DND");
						this.caterpillar.caterpillarAnimation.CrossFade("Sit", 0.7f);
						return this.Yield(2, new WaitForSeconds(0.7f));
				}
				this.YieldDefault(1);
				return false;
			}
		}
	}

	[System.Serializable]
	internal sealed partial class ff : Boo.Lang.GenericGenerator<object>
	{
		internal CaterpillarAI axj;

		public ff(CaterpillarAI self_)
		{
			this.axj = self_;
		}

		/// <summary>
		/// Each enumeration gets a new fg built with the stored CaterpillarAI.
		/// </summary>
		public override IEnumerator<object> GetEnumerator()
		{
			return new CaterpillarAI.ff.fg(this.axj);
		}

		[System.Serializable]
		internal sealed partial class fg : Boo.Lang.GenericGeneratorEnumerator<object>, System.Collections.IEnumerator
		{
			internal int axk;

			internal float axl;

			internal float axm;

			internal Vector3 axn;

			internal CaterpillarAI axo;

			public fg(CaterpillarAI self_)
			{
				this.axo = self_;
			}
		}
	}
}
