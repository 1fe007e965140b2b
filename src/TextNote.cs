using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scene's notification line. TextNotification shows a note on this object's Text for the
/// given seconds, then hides it; a newer note replaces the shown one.
/// </summary>
public class TextNote : MonoBehaviour
{
    static TextNote instance;
    Text noteText;

    void Awake()
    {
        instance = this;
        noteText = GetComponent<Text>();
        noteText.enabled = false;
    }

    public static void TextNotification(string text, float seconds)
    {
        instance.noteText.text = text;
        instance.noteText.enabled = true;
        instance.CancelInvoke("HideNote");
        instance.Invoke("HideNote", seconds);
    }

    void HideNote()
    {
        noteText.enabled = false;
    }
}
