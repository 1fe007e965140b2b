/*
 * Shows the frame rate in the Text of the object named "FPS", smoothed by an exponential moving
 * average of frame time.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPS : MonoBehaviour {

    float deltaTime = 0.0f;
    Text FPStext;

    void Start()
    {
        FPStext = GameObject.Find("FPS").GetComponent<Text>();
    }

    void Update()
    {
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        float fps = 1.0f / deltaTime;
        FPStext.text = fps.ToString();
    }
}
