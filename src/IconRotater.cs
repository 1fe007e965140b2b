/*
 * Spins the object 0.2 degrees per frame about the world z axis.
 */
using UnityEngine;

public class IconRotater : MonoBehaviour
{

    void Update()
    {
        transform.Rotate(0.0f, 0.0f, 0.2f, Space.World);
    }
}
