/*
 * Moves a food item from inside a treasure chest out to a presentation point in front of the main
 * camera, holds it there spinning, then drops it to a fixed spot on the ground where it becomes
 * usable food. positionInBox places it in the chest first. animateOutOfTreasureBox then runs the
 * three timed phases and finishes by enabling the obstacle, tag and collider and alerting the
 * caterpillar.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]

public class TreasureChestFood : MonoBehaviour {
      public Food foodScript;
      public Vector3 localPosInTreasureChest;
      public TreasureChestFood() {}
      public virtual void Start ()
      {
            // Limits where this food may be dropped to the two island restriction objects found by
            // name.
            foodScript.restrictions = new Transform[2];
            foodScript.restrictions[0] = GameObject.Find("FoodDropRestriction-Island1").transform;
            foodScript.restrictions[1] = GameObject.Find("FoodDropRestriction-Island2").transform;
      }
      
      public virtual void positionInBox (Transform treasureBoxTransfrom)
      {
          // localPosInTreasureChest is an offset in the chest's local space, so the result follows
          // the chest's position, rotation and scale.
          transform.position = treasureBoxTransfrom.TransformPoint(localPosInTreasureChest);
      }
      
      public virtual IEnumerator animateOutOfTreasureBox ()
      {
            float time = Time.deltaTime;
            Vector3 startPosition = transform.position;
            Vector3 targetPosition = new Vector3();
            float duration = 1;
            // Yaw spin of 50 degrees per second, kept through all three phases.
            float rotSpeed = 50;
            while(time<duration)
            {
                  // The target is read again each frame so the food still reaches the camera point
                  // if the camera moves; x and z ease in while height eases out, so the rise is
                  // fastest at the start.
                  targetPosition = getCameraPresentationPos();
                  transform.position = Tween.QuadIn(time, startPosition, (targetPosition - startPosition), duration);
                  transform.position = new Vector3(transform.position.x, 
                  Tween.QuadOut(time, startPosition.y, (targetPosition - startPosition).y, duration),
                  transform.position.z);
                  transform.eulerAngles = new Vector3(transform.eulerAngles.x, 
                        transform.eulerAngles.y + rotSpeed * Time.deltaTime,
                        transform.eulerAngles.z);
                  time += Time.deltaTime;
                  yield return null;
            }
            
            time = 0;
            while(time< 1.5f)
            {
                  transform.position = getCameraPresentationPos();
                  transform.eulerAngles = new Vector3(transform.eulerAngles.x, 
                        transform.eulerAngles.y + rotSpeed * Time.deltaTime,
                        transform.eulerAngles.z);
                  time += Time.deltaTime;
                  yield return null;
            }
            
            time = 0;
            targetPosition = new Vector3( 66.25f, 0 , -3.15f);
            // The fall time grows with the square root of the height, as for a free fall at
            // acceleration 15: from a height of 7.5 it lasts sqrt(7.5 * 2 / 15) = 1 second.
            duration = Mathf.Sqrt(Mathf.Abs(transform.position.y) * 2/15);
            while(time< duration)
            {
                  startPosition = getCameraPresentationPos();
                  transform.position =  Tween.Linear(time , startPosition, (targetPosition - startPosition), duration);
                  // Height eases in so the food speeds up as it falls, while x and z move linearly
                  // from the camera point.
                  transform.position = new Vector3(transform.position.x, 
                        Tween.QuadIn(time, startPosition.y, (targetPosition - startPosition).y, duration),
                        transform.position.z);
                  transform.eulerAngles = new Vector3(transform.eulerAngles.x,
                        transform.eulerAngles.y + rotSpeed * Time.deltaTime,
                        transform.eulerAngles.z);
                  time += Time.deltaTime;
                  yield return null;
            }
            transform.position = targetPosition;
            transform.eulerAngles = new Vector3(transform.eulerAngles.x, 97, transform.eulerAngles.z);
            
            UnityEngine.AI.NavMeshObstacle foodNavMeshObstacle = GetComponent(typeof(UnityEngine.AI.NavMeshObstacle)) as UnityEngine.AI.NavMeshObstacle;
      	    foodNavMeshObstacle.enabled = true;
            
            // The food gets its Food tag and an enabled collider only after it has landed and its
            // obstacle is on, and only then is the caterpillar asked to pick its next activity.
            yield return new WaitForSeconds(0.1f);
            gameObject.tag = "Food";
            GetComponent<Collider>().enabled = true;
            
            GameObject.FindGameObjectWithTag("Caterpillar").SendMessage("checkForNextActivity");
      }
      
      public virtual Vector3 getCameraPresentationPos ()
      {
          // Screen centre, 17 units in front of the camera.
          return Camera.main.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 17));
      }
      public virtual void Main() {}
}
