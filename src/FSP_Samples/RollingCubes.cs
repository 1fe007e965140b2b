/*
 * Draws a "Roll !" button in the top-left corner that restarts every CubeMove in the scene.
 */
using UnityEngine;

namespace FSP_Samples
{
    public class RollingCubes : MonoBehaviour
    {
        // Use this for initialization
        private void Start()
        {
        }

        // Update is called once per frame
        private void Update()
        {
        }

        private void OnGUI()
        {
            if (GUI.Button(new Rect(10, 10, 100, 30), "Roll !"))
            {
                // FindObjectsOfType returns only active objects, so inactive cubes are not reset.
                CubeMove[] cubeMoves = (CubeMove[])FindObjectsOfType(typeof(CubeMove));
                for (int i = 0; i < cubeMoves.Length; ++i)
                {
                    cubeMoves[i].Reset();
                }
            }
        }
    }
}
