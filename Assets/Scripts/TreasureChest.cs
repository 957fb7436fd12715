/*
 * Hands the next surprise from the pond area's content manager to this chest and later releases
 * it. activate must run before surpriseOpen, because surpriseOpen uses the surprise that activate
 * stored.
 */
using UnityEngine;

[System.Serializable]

public class TreasureChest : MonoBehaviour {
      private PondAreaContentManager pondAreaContentManager;
      private GameObject surprise;
      public TreasureChest() {}
      public virtual void Start ()
      {
    	      pondAreaContentManager = (GameObject.Find("WaterbaseAndIsland").GetComponent(typeof(PondAreaContentManager)) as PondAreaContentManager);
      }
      
      public virtual void activate ()
      {
    	      //check scene state, decide what to send to the box
    	      surprise = pondAreaContentManager.loadNextSurprise();
    	      // The surprise places itself relative to this chest's transform.
    	      surprise.SendMessage("positionInBox", transform);
      }
      
      public virtual void surpriseOpen ()
      {
    	StartCoroutine(pondAreaContentManager.loadedSurpriseClaimed());
    	surprise.SendMessage("animateOutOfTreasureBox");
    }
    
      public virtual void Main() {}
}
