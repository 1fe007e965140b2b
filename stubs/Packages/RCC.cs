// Stand-in for the Realistic Car Controller package: the called members only. Vehicle physics is
// not rebuilt; these components hold the state a vehicle would report and the host sets it.
using UnityEngine;

public class RCC_CarControllerV3 : MonoBehaviour
{
    public static bool driftingNow;
    public bool canControl = true;
    public float speed;
    public float steerInput;
    public float steerHelperLinearVelStrength = 0.1f;
    public float steerHelperAngularVelStrength = 0.1f;
    public float tractionHelperStrength = 0.1f;
}

public class RCC_WheelCollider : MonoBehaviour
{
    public bool isWheelinWater;
}

public class RCC_Camera : MonoBehaviour
{
    public GameObject playerCar;
    public void SetPlayerCar(GameObject player) => playerCar = player;
}

public class RCC_MobileButtons : MonoBehaviour
{
    public BikeControl bikeControl;
}

public class RCC_DashboardInputs : MonoBehaviour
{
    public string currentVehicle;
    public RCC_CarControllerV3 carController;
    public BikeControl playerBike;
}
