/*
 * Holds one game's link, set by the games list, and opens it through OpenURL.
 */
using UnityEngine;
using UnityEngine.UI;

public class gameButton : MonoBehaviour
{
    public string URL;
    public void OpenURL()
    {
        Application.OpenURL(URL);
    }
}
