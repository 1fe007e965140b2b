/*
 * Spawns the chosen car at this object's position and, in two modes only, the chosen bike 4 units
 * to the right, then gives the car to the RCC camera and deactivates the camera.
 */
using UnityEngine;

public class CarSpawn : MonoBehaviour
{
    public GameObject[] Cars;
    public GameObject[] Bikes;
    public Vector3 SpawnPoint;
    private GameObject RCCCamera;

    // Start is called before the first frame update
    void Start()
    {
        RCCCamera = GameObject.Find("RCCCamera");
        // SelectedCar indexes Cars directly, so it must fall inside the array.
        GameObject newCar = Instantiate(Cars[HumanController.SelectedCar], transform.position, Quaternion.identity);

        if (ModeManager.usingMode == "Normal" || ModeManager.usingMode == "Night")
        {
            Instantiate(Bikes[HumanController.SelectedBike], transform.position + Vector3.right * 4f, Quaternion.identity);
        }

        RCCCamera.GetComponent<RCC_Camera>().SetPlayerCar(newCar);
        RCCCamera.SetActive(false);
    }
}
