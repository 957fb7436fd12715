/*
 * Pins its GUITexture to the screen's top-right corner and, when tapped, wipes all saved progress
 * and reloads the current scene.
 */
using UnityEngine;

[System.Serializable]
public class ReloadLevel : MonoBehaviour
{
    public void Start()
    {
        // Example: a 64-pixel inset on a 1024×768 screen ends up at x 960, y 704.
        float newY = Screen.height - GetComponent<GUITexture>().pixelInset.height;
        Rect pixInset = GetComponent<GUITexture>().pixelInset;
        pixInset.y = newY;
        GetComponent<GUITexture>().pixelInset = pixInset;
        var newX = Screen.width - GetComponent<GUITexture>().pixelInset.width;
        pixInset = GetComponent<GUITexture>().pixelInset;
        pixInset.x = newX;
        GetComponent<GUITexture>().pixelInset = pixInset;
    }
		
    public void OnFingerUpAsButton()
    {
        GameData.day = 0;
        PlayerPrefs.DeleteAll();
        Application.LoadLevel(Application.loadedLevel);
    }
}
