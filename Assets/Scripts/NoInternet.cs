/*
 * Shows a localized no-internet message on a panel that scales in each time the object is enabled.
 * fadeTapped only deactivates the object, so the next enable replays the animation.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[System.Serializable]
public class NoInternet : MonoBehaviour
{
  public Transform panel;
  public Text noInternetMessageText;
  
  public virtual void Start()
  {
    noInternetMessageText.text = Localization.GetLocalizedString( "NoInternet" );
  }
  
  public virtual void OnEnable()
  {
    StartCoroutine( animateIn() );
  }
  
  /// <summary>
  /// Grows the panel from 0.75 to full scale in 0.3 s, ending at exactly one.
  /// </summary>
  public virtual IEnumerator animateIn()
  {
    float time = 0;
    float initTime = Time.realtimeSinceStartup;
    Vector3 startScale = Vector3.one * 0.75f;
    Vector3 changeInScale = Vector3.one - startScale;
    float duration = 0.3f;
    while (time < duration)
    {
      panel.localScale = Tween.BackOut( time, startScale, changeInScale, duration );
      time = Time.realtimeSinceStartup - initTime;
      yield return null;
    }
    panel.localScale = Vector3.one;
  }
  
  public virtual void fadeTapped()
  {
    gameObject.SetActive( false );
  }
}
