using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityScript.Lang;
using Boo.Lang.Runtime;

public partial class CaterpillarAI : MonoBehaviour
{
	internal sealed partial class ev : Boo.Lang.GenericGenerator<object>
	{
		internal ArgumentTouch argumentTouch;

		internal CaterpillarAI caterpillar;

		public ev(ArgumentTouch argumentTouch, CaterpillarAI self_)
		{
			this.argumentTouch = argumentTouch;
			this.caterpillar = self_;
		}

		public override IEnumerator<object> GetEnumerator()
		{
			return new CaterpillarAI.ev.ew(this.argumentTouch, this.caterpillar);
		}

		internal sealed partial class ew : Boo.Lang.GenericGeneratorEnumerator<object>, System.Collections.IEnumerator
		{
			internal float atr;

			internal float ats;

			internal bool att;

			internal GameObject atu;

			internal bool atv;

			internal GameObject atw;

			internal Collider atx;

			internal float aty;

			internal float atz;

			internal float aua;

			internal float aub;

			internal Ray auc;

			internal RaycastHit aud;

			internal int aue;

			internal Vector3 auf;

			internal Vector2 aug;

			internal float auh;

			internal float aui;

			internal Vector3 auj;

			internal float auk;

			internal float aul;

			internal float aum;

			internal float aun;

			internal float auo;

			internal int aup;

			internal int auq;

			internal int aur;

			internal Vector2 aus;

			internal Vector3 aut;

			internal bool auu;

			internal Vector3 auv;

			internal Vector3 auw;

			internal float aux;

			internal float auy;

			internal GameMusic auz;

			internal float ava;

			internal Vector3 avb;

			internal float avc;

			internal Vector3 avd;

			internal float ave;

			internal Vector3 avf;

			internal float avg;

			internal Vector3 avh;

			internal float avi;

			internal Vector3 avj;

			internal float avk;

			internal Vector3 avl;

			internal float avm;

			internal Vector3 avn;

			internal ArgumentTouch avo;

			internal CaterpillarAI avp;

			public ew(ArgumentTouch argumentTouch, CaterpillarAI self_)
			{
				this.avo = argumentTouch;
				this.avp = self_;
			}

			public override bool MoveNext()
			{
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
						CaterpillarAI.snapping = false;
						this.avp.objectOfInterest = Camera.main.transform;
						this.avp.StartCoroutine(this.avp.lookAtObjectOfInterest(this.avp.objectOfInterest));
						Camera.main.SendMessage("draggingCaterpillar", this.avo);
						this.atr = Screen.height * 0.15f;
						this.ats = Screen.width - this.atr;
						this.att = false;
						this.atu = GameObject.FindGameObjectWithTag("Bed");
						this.atu.GetComponent<Collider>().enabled = true;
						if (this.avp.leafBoat != null)
						{
							this.avp.leafBoat.SendMessage("caterpilarLiftOff");
						}
						if (this.avp.skateAgent != null)
						{
							this.avp.skateAgent.SendMessage("caterpilarLiftOff");
						}
						this.avp.gameObject.SendMessage("switchShadows", true);
						this.atv = false;
						if (CaterpillarAI.currentActivity == "FloatingOnBaloons")
						{
							this.atv = true;
						}
						this.avp.activityChange("Lift");
						this.avp.isInBed = false;
						this.avp.transform.parent = null;
						this.avp.caterpillarCollider.enabled = false;
						this.avp.navMeshAgent.enabled = false;
						this.atw = GameObject.FindGameObjectWithTag("LiftProjectionPlane");
						this.atx = this.atw.GetComponent<Collider>();
						this.atx.enabled = true;
						this.ava = this.avp.transform.position.z;
						this.avb = this.atw.transform.position;
						this.avb.z = this.ava;
						this.atw.transform.position = this.avb;
						this.aty = 0f;
						this.atz = (this.avp.transform.localEulerAngles.y <= 180f) ? 90f : 270f;
						this.aua = 0f;
						this.aub = 0f;
						this.auc = default(Ray);
						this.aud = default(RaycastHit);
						this.aue = 1 << (LayerMask.NameToLayer("LiftProjectionPlane") & 31);
						this.auf = this.avp.transform.position;
						this.auc = Camera.main.ScreenPointToRay(this.avo.touch.position);
						if (Physics.Raycast(this.auc, out this.aud, 100f, this.aue))
						{
							this.auf = this.aud.point;
						}
						this.aug = this.avo.touch.position;
						this.auh = 1.5f;
						this.aui = 0f;
						this.auj = this.avp.transform.position;
						if (this.atv)
						{
							this.auj.y = 0f;
							this.aui = 1f;
						}
						this.auk = 0f;
						this.aul = 0f;
						this.avp.caterpillarAnimation.Blend("Lift", this.aul, 0f);
						this.aum = Screen.height * 0.225f;
						this.aum *= this.aum;
						this.aun = default(float);
						this.auo = default(float);
						this.aup = 0;
						this.auq = this.avp.snapTransforms.get_length();
						this.aur = this.avp.snapTransforms.get_length();
						break;
				}

				if (!descending)
				{
					if (this.avo.touch.phase != TouchPhase.Ended)
					{
						this.aty = 0f;
						this.auq = this.avp.snapTransforms.get_length();
						this.auc = Camera.main.ScreenPointToRay(this.avo.touch.position);
						if (Physics.Raycast(this.auc, out this.aud, 100f, this.aue))
						{
							if (this.aui < 1f && !this.avp.isSnappedToPoint)
							{
								this.aui = Mathf.Clamp((this.aug - this.avo.touch.position).sqrMagnitude / this.aum, 0f, 1f);
								this.avp.transform.position = (this.aud.point - this.auj) * this.aui + this.auj;
								this.avp.transform.position = Tween.Linear(Mathf.Sqrt(this.aui), this.auj, this.avp.transform.position - this.auj, 1f);
								this.aul = Mathf.Clamp((this.avp.transform.position.y - this.auj.y) / (this.auh - this.auj.y), 0f, 1f);
							}
							else
							{
								this.avp.transform.position = this.aud.point;
								this.avp.caterpillarAnimation.CrossFade("SnapToFloor");
								this.aus = default(Vector2);
								this.att = this.avo.touch.position.x < this.atr || this.avo.touch.position.x > this.ats;
								if (!this.att)
								{
									this.aup = 0;
									while (this.aup < this.avp.snapTransforms.get_length())
									{
										this.aus = Camera.main.WorldToScreenPoint(this.avp.snapTransforms[this.aup].position);
										this.aun = (this.aus - this.avo.touch.position).sqrMagnitude;
										if (this.aun < this.aum)
										{
											this.aty = this.avp.snapTransforms[this.aup].position.z;
											this.auq = this.aup;
											this.aup = this.avp.snapTransforms.get_length();
											this.auo = Mathf.Clamp(1f - this.aun / this.aum, 0f, 1f);
										}
										this.aup++;
									}
								}
								if (this.auq >= this.avp.snapTransforms.get_length())
								{
									CaterpillarAI.snapping = false;
									this.auj.y = 0f;
									this.avc = Mathf.SmoothDamp(this.atw.transform.position.z, this.aty, ref this.aub, 0.2f);
									this.avd = this.atw.transform.position;
									this.avd.z = this.avc;
									this.atw.transform.position = this.avd;
									this.aul = Mathf.Clamp(this.avp.transform.position.y / this.auh, 0f, 1f);
									this.atz = (this.avp.transform.localEulerAngles.y <= 180f) ? 90f : 270f;
									if (this.aur < this.avp.snapTransforms.get_length())
									{
										this.avp.snapTransforms[this.aur].SendMessage("caterpillarIsOutOfSnapArea", SendMessageOptions.DontRequireReceiver);
										this.aur = this.avp.snapTransforms.get_length();
									}
								}
								else
								{
									CaterpillarAI.snapping = true;
									this.avp.transform.position = Tween.Linear(Mathf.Sqrt(this.auo), this.aud.point, this.avp.snapTransforms[this.auq].position - this.aud.point, 1f);
									this.auj.y = this.avp.snapTransforms[this.auq].position.y;
									this.avp.caterpillarAnimation.CrossFade(this.avp.snapAnimationNames[this.auq]);
									this.ave = Mathf.SmoothDamp(this.atw.transform.position.z, this.aty, ref this.aub, 0.1f);
									this.avf = this.atw.transform.position;
									this.avf.z = this.ave;
									this.atw.transform.position = this.avf;
									if (this.aus.y > this.avo.touch.position.y)
									{
										this.aul = 0f;
									}
									else
									{
										this.aul = 1f - this.auo;
									}
									this.atz = this.avp.snapTransforms[this.auq].eulerAngles.y;
									this.aur = this.auq;
								}
								if (this.avp.transform.position.y < this.auj.y)
								{
									this.avg = this.auj.y;
									this.avh = this.avp.transform.position;
									this.avh.y = this.avg;
									this.avp.transform.position = this.avh;
								}
								this.avi = Mathf.SmoothDampAngle(this.avp.transform.eulerAngles.y, this.atz, ref this.aua, 0.3f);
								this.avj = this.avp.transform.eulerAngles;
								this.avj.y = this.avi;
								this.avp.transform.eulerAngles = this.avj;
							}
							this.aul *= this.aul;
							this.aul *= this.aul;
							this.avp.caterpillarAnimation.Blend("Lift", this.aul, 0f);
						}
						if (this.avp.transform.position.y < 0f)
						{
							this.avk = 0f;
							this.avl = this.avp.transform.position;
							this.avl.y = this.avk;
							this.avp.transform.position = this.avl;
						}
						return this.YieldDefault(2);
					}

					this.avp.objectOfInterest = null;
					CaterpillarAI.snapping = false;
					if (this.atv && this.avp.numberOfFloatingBaloons > 0)
					{
						if (this.avp.numberOfFloatingBaloons >= 3)
						{
							this.avp.StartCoroutine(this.avp.floatOnBaloons(this.avp.numberOfFloatingBaloons));
						}
						else
						{
							this.avp.StartCoroutine(this.avp.descend(true));
						}
						this.avp.caterpillarAnimation.Stop("Lift");
						this.avp.caterpillarAnimation.Blend("Lift", 0f, 0f);
						this.avp.caterpillarCollider.enabled = true;
						this.atx.enabled = false;
						this.avp.isSnappedToPoint = false;
						return false;
					}
					if (this.auq < this.avp.snapTransforms.get_length())
					{
						this.avp.transform.position = this.avp.snapTransforms[this.auq].position;
						this.avp.transform.eulerAngles = this.avp.snapTransforms[this.auq].eulerAngles;
						this.avp.caterpillarAnimation.Stop("Lift");
						this.avp.caterpillarAnimation.Blend("Lift", 0f, 0f);
						this.avp.caterpillarCollider.enabled = true;
						this.atx.enabled = false;
						this.avp.snapTransforms[this.auq].SendMessage("caterpillarSnappedOn");
						this.avp.isSnappedToPoint = true;
						snappedOn = true;
					}
					else
					{
						this.aut = this.avp.transform.position;
						this.aut.y = this.auj.y;
						this.auu = this.avp.isPosOverObjectWithTag(this.avp.transform.position, "Water");
						if (this.auu)
						{
							this.aut = this.avp.findClosestShoreDropOffPos(this.avp.transform.position);
						}
						if (this.avp.transform.position.y > this.auh * 0.33f)
						{
							this.auv = this.avp.transform.position;
							this.auw = this.aut - this.auv;
							this.aux = Time.deltaTime;
							this.auy = Mathf.Abs(this.auw.y * 0.15f);
							descending = true;
						}
					}
				}

				if (descending && this.aux < this.auy)
				{
					this.avp.transform.position = Tween.QuadOut(this.aux, this.auv, this.auw, this.auy);
					this.avm = Tween.QuadInOut(this.aux, this.auv.y, this.auw.y, this.auy);
					this.avn = this.avp.transform.position;
					this.avn.y = this.avm;
					this.avp.transform.position = this.avn;
					this.aul = Mathf.Clamp(this.avp.transform.position.y / this.auh, 0f, 1f);
					this.avp.caterpillarAnimation.Blend("Lift", this.aul, 0f);
					this.aux += Time.deltaTime;
					return this.YieldDefault(3);
				}

				if (!snappedOn)
				{
					this.avp.transform.position = this.aut;
					this.avp.caterpillarAnimation.Stop("Lift");
					this.avp.caterpillarAnimation.Blend("Lift", 0f, 0f);
					this.avp.caterpillarCollider.enabled = true;
					this.atx.enabled = false;
					this.avp.isSnappedToPoint = false;
					if (this.avp.isPosOverObjectWithTag(this.avp.transform.position, "Ice"))
					{
						if (this.avp.skateAgent == null)
						{
							this.avp.skateAgent = GameObject.FindGameObjectWithTag("LeafBoat");
						}
						this.avp.skateAgent.transform.position = new Vector3(this.avp.transform.position.x, this.avp.skateAgent.transform.position.y, this.avp.transform.position.z);
						this.avp.activityChange("IceSkating");
						this.avp.skateAgent.SendMessage("caterpillarStartedSkating", false);
						this.avp.gameObject.SendMessage("changeShadowPos", -0.3f);
					}
					else
					{
						this.avp.navMeshAgent.enabled = true;
						CaterpillarAI.currentActivity = "Nothing";
						this.avp.checkForNextActivity();
					}
				}

				if (ObjectFinding.FindTopParent(this.avp.transform).gameObject.tag != "LeafBoat" && CaterpillarAI.currentActivity != "LayingInBed")
				{
					this.auz = Camera.main.GetComponent<GameMusic>();
					this.avp.StartCoroutine(this.auz.playMusic(AmbientMusic.Generic, 0f));
				}
				this.YieldDefault(1);
				return false;
			}
		}
	}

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

			public override bool MoveNext()
			{
				int stage = this._state;
				if (stage == 1)
				{
					return false;
				}
				if (stage < 2 || stage > 6)
				{
					if (CaterpillarAI.currentActivity == "NavigatingToBed" || CaterpillarAI.currentActivity == "Sleeping" || CaterpillarAI.currentActivity == "Eating" || CaterpillarAI.currentActivity == "DND" || CaterpillarAI.currentActivity == "HangingOnVine" || CaterpillarAI.currentActivity == "SittingOnChair" || CaterpillarAI.currentActivity == "FloatingOnLeaf" || CaterpillarAI.currentActivity == "IceSkating" || CaterpillarAI.currentActivity == "FloatingOnBaloons")
					{
						return false;
					}
					this.caterpillar.activityChange("NavigatingToBed");
					this.boardingPosition = default(Vector3);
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
					if (!this.caterpillar.walkToDestinationReached && CaterpillarAI.currentActivity == "NavigatingToBed")
					{
						return this.Yield(2, new WaitForSeconds(0.1f));
					}
					if (CaterpillarAI.currentActivity != "NavigatingToBed")
					{
						return false;
					}
					Camera.main.SendMessage("stopFollowingCaterpillar");
					this.savedEulerAngles = this.caterpillar.transform.localEulerAngles;
					this.targetYaw = default(float);
					this.caterpillar.transform.LookAt(this.sleepingPosition);
					this.targetYaw = this.caterpillar.transform.localEulerAngles.y;
					this.caterpillar.transform.localEulerAngles = this.savedEulerAngles;
					this.caterpillar.navMeshAgent.enabled = false;
					this.climbStart = this.boardingPosition;
					this.climbDelta = this.sleepingPosition - this.climbStart;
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

			public override bool MoveNext()
			{
				switch (this._state)
				{
					case 1:
						return false;
					case 2:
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
					this.climbStart = this.sleepingPosition;
					this.climbDelta = this.exitPosition - this.sleepingPosition;
					this.climbTime = Time.deltaTime;
					this.climbDuration = 1.5f;
					this.caterpillar.caterpillarAnimation.CrossFade("ClimbOffBed");
				}
				if (this.climbTime < this.climbDuration && CaterpillarAI.currentActivity == "DND")
				{
					this.caterpillar.transform.position = Tween.Linear(this.climbTime, this.climbStart, this.climbDelta, this.climbDuration);
					this.climbTime += Time.deltaTime;
					return this.YieldDefault(4);
				}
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
