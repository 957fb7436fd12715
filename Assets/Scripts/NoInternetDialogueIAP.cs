/*
 * Fills a TextMesh with a fixed literal message rather than a localized one; either tap handler
 * destroys the parent object, closing the whole dialogue.
 */
using UnityEngine;

[System.Serializable]
public class NoInternetDialogueIAP : MonoBehaviour
{
  public TextMesh noInternetMessageTextGO;
  
  public virtual void Start()
  {
    noInternetMessageTextGO.text = "インターネットに せつぞくできません。\nあとで もういちど おためしください。";
  }
  
  public virtual void fadeTapped()
  {
    UnityEngine.Object.Destroy( transform.parent.gameObject );
  }
  
  public virtual void blueBGTapped()
  {
    UnityEngine.Object.Destroy( transform.parent.gameObject );
  }
}
