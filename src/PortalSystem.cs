using UnityEngine;

/// <summary>
/// Portal mode, enabled by ModeSystem. A click on an object opens a portal there: a copy of the
/// portal object at the point the main camera's ray hits.
/// </summary>
public class PortalSystem : MonoBehaviour
{
    public GameObject portal;

    void Update()
    {
        RaycastHit hit;
        if (Input.GetMouseButtonDown(0) && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
        {
            Instantiate(portal, hit.point, Quaternion.identity);
        }
    }
}
