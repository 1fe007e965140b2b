/*
 * Applies ModeManager.usingMode when a map scene starts: Portal enables this object's
 * PortalSystem, Surf shows the first child of the object named Surf, and Night swaps the Buildings
 * material for the Buildings_Night resource. Normal or any other value changes nothing.
 */
using UnityEngine;

public class ModeSystem : MonoBehaviour
{

    void Start()
    {    
        switch (ModeManager.usingMode)
        {
            case "Normal":
                break;
            case "Portal":
                TextNote.TextNotification("Click on objects to open portal.",4);
                PortalMode();
                break;
            case "Surf":
                TextNote.TextNotification("Let's Surf!",2);
                SurfMode();
                break;
            case "Night":          
                   GameObject.Find("Buildings").GetComponent<MeshRenderer>().material = Resources.Load("Buildings_Night") as Material;               
                break;
        }
    }
    void PortalMode()
    {
        gameObject.GetComponent<PortalSystem>().enabled = true;

    }
    void SurfMode()
    {
        GameObject.Find("Surf").transform.GetChild(0).gameObject.SetActive(true);
    }
    void NightMode()
    {      

    }
}
