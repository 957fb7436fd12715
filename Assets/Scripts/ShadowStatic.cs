/*
 * Sets this object's renderer material color to the inspector-set shadowColor once, at Start.
 */
using UnityEngine;

public class ShadowStatic : MonoBehaviour {

  public Color shadowColor;

  public virtual void Start() {
    GetComponent<Renderer>().material.color = shadowColor;
  }

  public virtual void Main() {
  }
} // EOF
