/*
 * Keeps the chosen game mode in the static usingMode so later scenes can read it, and cycles
 * through Modes from arrow buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ModeManager : MonoBehaviour
{
    public static string usingMode;
    public string[] Modes;
    public Color[] colorTextModes;
    int orderMode;
    public Text textMode;
    void Start()
    {
        usingMode = Modes[0];

    }
    public void ChangeMode(bool isRight)
    {
        if (isRight)
        {
            orderMode += 1;
        }
        else
        {
            orderMode -= 1;
        }
        // Wraps both ways: with three modes, left from 0 gives 2 and right from 2 gives 0;
        // colorTextModes needs as many entries as Modes.
        if (orderMode < 0)
        {
            orderMode = Modes.Length - 1;
        }
        else if (orderMode > Modes.Length - 1)
        {
            orderMode = 0;
        }
        textMode.text = Modes[orderMode];
        textMode.color = colorTextModes[orderMode];
        usingMode = Modes[orderMode];

    }
    
}
