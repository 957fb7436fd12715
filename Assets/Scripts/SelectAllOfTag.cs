using UnityEngine;

public class SelectAllOfTag : MonoBehaviour {
  
  //tagName = "SeedTarget"
  public string tagName;

  /// <summary>
  /// Unity sends no Main message, so this runs only when called explicitly.
  /// </summary>
  public virtual void Main() {}
} // EOF
