/*
 * Runs once in the loading scene: it tints the camera, re-enables input, saves prefs and frees
 * assets, then loads Main or Metamorphosis depending on the days completed.
 */
using UnityEngine;
using System;

[Serializable]
public class LoadingScene : MonoBehaviour
{
    public int daysToMetamorph = 5;
    int day;

    public virtual void Start()
    {
        if(GameData.daysProgressedThisSession > 0 && GameData.hatched) GetComponent<Camera>().backgroundColor = Color.black;
        if(GameData.hatched == false && GameData.butterflyiesBred > 0) GetComponent<Camera>().backgroundColor = Color.white;

        TapAndSwipeController.inputEnabled = true;

        PlayerPrefs.Save();
        Resources.UnloadUnusedAssets();

        day = PlayerPrefs.GetInt("LastDayCompleted", 0);

        // With the default of 5, day 5 still loads Main and day 6 loads Metamorphosis.
        if(day <= daysToMetamorph) Application.LoadLevel("Main");
        else Application.LoadLevel("Metamorphosis");
    }

    #pragma warning disable 162
    public virtual void Main() {}
}
