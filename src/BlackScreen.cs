/*
 * Fades a full-screen black Image by setting its alpha from a timer each frame. It then either
 * loads the scene named in static SceneName, which must be set first, or destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class BlackScreen : MonoBehaviour
{
	Image Black;
	public static string SceneName;
	public float ColorTime;

	bool isLoadedScene;
	private AsyncOperation async;

	public bool reverse;
	public static bool ChangeBool = true;

	void Start ()
	{
		if (!reverse)
		{
			ColorTime = 0;
		}
		else
		{
			ColorTime = 1.5f;
		}
		Black = GetComponent<Image> ();
	}

	void Update ()
	{
		if (!reverse)
		{
            ColorTime += Time.deltaTime;
            Black.color = new Color (0, 0, 0, ColorTime);
        }
		else
		{
            ColorTime -= Time.deltaTime;
            Black.color = new Color(0, 0, 0, ColorTime);
        }

		// Forward fades start at 0 and reach 2 after about two seconds. Reverse fades start at 1.5
		// and reach -6 about 7.5 seconds later.
		if (ColorTime >= 2)
		{
			ChangeScene ();
		}
		else if (ColorTime <= -6)
		{
			Destroy (gameObject);
		}
	}

	void ChangeScene ()
	{
		SceneManager.LoadScene (SceneName);
		isLoadedScene = true;
	}
}
