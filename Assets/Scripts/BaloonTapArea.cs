/*
 * Relays finger down and up to the grandparent object as pop and popFingerUp messages.
 */
using UnityEngine;

[System.Serializable]
public class BaloonTapArea : MonoBehaviour
{
    public virtual void OnFingerDown(){
        transform.parent.parent.gameObject.SendMessage("pop");
    }

    public virtual void OnFingerUp(){
        transform.parent.parent.gameObject.SendMessage("popFingerUp");
    }
}
