using UnityEngine;

public class ShadowGeneric : MonoBehaviour {

  private Transform parentTransform;
  // LEAF SHADOW
  private Renderer parentRenderer;
  
  // Declares initialScale var
  private Vector3 scale;

  private Renderer rend;

  // Shadow Fade off height
  // 2.5f
  public float fadeOffHeight = 2.5f;

  public float heightOffset;
  
  // Shadow Max alpha strength
  // Between 0.0 & 1.0
  // 0.2 for flowers
  // 1 for Seed
  public float maxStrength;

  public Color tintColor = Color.white;

  public float forceScale;

  public bool readParentAlpha;
  public float yPos;
  private float shadowStrength;

  public virtual void Awake() {
    // Stores the initial Scale
    scale = transform.localScale;

    // SHADOW
    // Get's the parent (Flower)
    parentTransform = transform.parent;
    // Unparents the shadow, giving the shadow a life on it's own once the object containing the script tho it is destroyed
    transform.parent = null;

    // SHADOW
    parentRenderer = parentTransform.gameObject.GetComponent<Renderer>();

    // A fixed 90-degree X rotation is set once and never follows the parent.
    transform.eulerAngles = new Vector3(90, 0, 0);

    if(forceScale > 0)
      transform.localScale = Vector3.one*forceScale;
  }

  // Sets shadow ID's (Start is after Awake & before FirstUpdate)
  public virtual void Start() {
    // OTHER
    rend = GetComponent<Renderer>();
    
    // Restores the initial scale in case it broke in Awake, a bug with _LT and iOS that I couldn't replicate to reproduce and solve.
    if(transform.localScale.x < 0.02f)
    {
      // The scale captured in Awake is restored if the shadow ended up with an almost-zero scale.
      transform.localScale = scale;
      Debug.Log("Shadow scale Fix: "+gameObject, gameObject);
    }

    rend.material.color = tintColor;
  }
  
  // Sets the transform position to be equal to the parent Transform, and the strength of the alpha depending on the height distance.
  public virtual void LateUpdate() {
    // Kills itself if the parent transform has been destroyed
    if(parentTransform == null)
      Destroy(gameObject);
      
    // Sets it's height and maxStrength values
    else {
      if(parentRenderer.enabled) {
        // Strength falls linearly with height: maxStrength at y = -heightOffset, zero at
        // fadeOffHeight - heightOffset. With 2.5 and offset 0, y 1.25 gives half strength.
        shadowStrength = maxStrength * (fadeOffHeight - parentTransform.position.y - heightOffset) / fadeOffHeight;
        // Once enabled, the shadow can never be more opaque than its parent.
        if(readParentAlpha) shadowStrength = Mathf.Clamp(shadowStrength, 0, parentRenderer.material.color.a);
        Color tempColorLU = rend.material.color;
        tempColorLU.a = Mathf.Clamp(shadowStrength, 0, maxStrength);
        rend.material.color = tempColorLU;
        transform.position = parentTransform.position;
        Vector3 tempTransformPosition = transform.position;
        // The shadow follows the parent's X and Z but stays at height yPos.
        tempTransformPosition.y = yPos;
        transform.position = tempTransformPosition;
      }
      else {
        // A hidden parent gives a fully transparent shadow.
        Color tempColorLU = rend.material.color;
        tempColorLU.a = 0;
        rend.material.color = tempColorLU;
      }
    }
  }

  public virtual void makeReadParentAlpha() {
    readParentAlpha = true;
  }

  public virtual void Main() {
  }
} // EOF
