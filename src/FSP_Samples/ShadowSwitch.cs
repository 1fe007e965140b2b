/*
 * Draws a "Toggle Shadows" button near the top-right corner that flips ShadowsOn on the object
 * returned by GlobalProjectorManager.Get().
 */
using UnityEngine;

namespace FSP_Samples
{
    public class ShadowSwitch : MonoBehaviour
    {
        private void OnGUI()
        {
            if (GUI.Button(new Rect(Screen.width-140, 50, 130, 40), "Toggle Shadows"))
            {
                GlobalProjectorManager.Get().ShadowsOn = !GlobalProjectorManager.Get().ShadowsOn;
            }
        }
    }
}
