/*
 * Holds references to the parts of one shelf item that ElmeRoUI fills in.
 */
using UnityEngine;
using UnityEngine.UI;

public class ElmeRoUIItem : MonoBehaviour {

	public Button button;
	public RawImage productImage;
	public RawImage strapImage;
}
