/*
 * Plays the AudioSource on the same GameObject whenever Play is invoked.
 */
using UnityEngine;

public class ShortSoundPlay : MonoBehaviour
{
    void Play()
    {
        GetComponent<AudioSource>().Play();
    }
}
