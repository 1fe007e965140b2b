/*
 * Exposes loading a scene by name as a public method.
 */
using UnityEngine;

public class LevelLoader : MonoBehaviour
{
	public void LoadLevel(string levelName)
	{
		Application.LoadLevel(levelName);
	}
}
