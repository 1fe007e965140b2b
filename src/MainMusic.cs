/*
 * Keeps the first instance alive across scene loads; later duplicates destroy their own
 * GameObject.
 */
using UnityEngine;

public class MainMusic : MonoBehaviour {
    private static MainMusic _instance;
    
    void Awake(){
        if (!_instance) {
            _instance = this;
        } else {
            Destroy (gameObject);
        }
        DontDestroyOnLoad (gameObject);
    }
}
