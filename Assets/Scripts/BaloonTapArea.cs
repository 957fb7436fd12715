using UnityEngine;

[System.Serializable]
public class BaloonTapArea : MonoBehaviour
{
    public virtual void OnFingerDown(){
        ((Transform)transform.parent.parent).gameObject.SendMessage("pop");
    }

    public virtual void OnFingerUp(){
        ((Transform)transform.parent.parent).gameObject.SendMessage("popFingerUp");
    }
}
