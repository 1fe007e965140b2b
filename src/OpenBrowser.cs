/*
 * Opens the given URL with the platform's default handler.
 */
using UnityEngine;

public class OpenBrowser : MonoBehaviour {

    public void OpenHTML (string url) {
        Application.OpenURL(url);
	}	
}
