/*
 * Switches the player car's handling when it drives through water. Start finds the PlayerCar's
 * four wheel colliders and controller, then records the controller's steer and traction helper
 * strengths. Each frame, if all four wheels report water, Update sets the static isCarinWater flag
 * and fixed helper values. Otherwise it restores the recorded ones. Start must run first, since
 * Update relies on the controller and values it fills.
 */
using CnControls;
using UnityEngine;


public class WaterDriving : MonoBehaviour
{
    /// <summary>
    /// Static, so other code can read it without a reference; OnDestroy clears it.
    /// </summary>
    public static bool isCarinWater;

    #region initialize wheelcollider
    [SerializeField] public RCC_WheelCollider _wheelCollider_FR;
    [SerializeField] public RCC_WheelCollider _wheelCollider_BR;
    [SerializeField] public RCC_WheelCollider _wheelCollider_FL;
    [SerializeField] public RCC_WheelCollider _wheelCollider_BL;

    private RCC_CarControllerV3 carController;
    private float _orgSteerHelperLinear;
    private float _orgSteerHelperAngular;
    private float _orgTractionHelper;
    #endregion
    void Start()
    {
        AttachWheelVariables();
        carController = GameObject.FindGameObjectWithTag("PlayerCar").GetComponent<RCC_CarControllerV3>();
        // Captured before Update first changes them, so restores return to the controller's values
        // at Start.
        _orgSteerHelperAngular = carController.steerHelperAngularVelStrength;
        _orgSteerHelperLinear = carController.steerHelperLinearVelStrength;
        _orgTractionHelper = carController.tractionHelperStrength;
    }

    void Update()
    {
        // All four wheels must be in water; three wheels in water counts as out of water and
        // restores the helpers.
        if (_wheelCollider_BL.isWheelinWater && _wheelCollider_FL.isWheelinWater && _wheelCollider_BR.isWheelinWater && _wheelCollider_FR.isWheelinWater)
        {
            isCarinWater = true;
            carController.steerHelperLinearVelStrength = 0.8f;
            carController.steerHelperAngularVelStrength = 0.5f;
            carController.tractionHelperStrength = 0.1f;
        }
        else
        {
            isCarinWater = false;
            carController.steerHelperLinearVelStrength = _orgSteerHelperLinear;
            carController.steerHelperAngularVelStrength = _orgSteerHelperAngular;
            carController.tractionHelperStrength = _orgTractionHelper;
        }
    }
    private void OnDestroy()
    {
        isCarinWater = false;
    }

    private void AttachWheelVariables()
    {
        // Overwrites any wheel colliders assigned in the inspector with children found under the
        // object tagged PlayerCar.
        _wheelCollider_BL = GameObject.FindGameObjectWithTag("PlayerCar").transform.Find("Wheel Colliders/Wheel_BL").GetComponent<RCC_WheelCollider>();
        _wheelCollider_FL = GameObject.FindGameObjectWithTag("PlayerCar").transform.Find("Wheel Colliders/Wheel_FL").GetComponent<RCC_WheelCollider>();
        _wheelCollider_FR = GameObject.FindGameObjectWithTag("PlayerCar").transform.Find("Wheel Colliders/Wheel_FR").GetComponent<RCC_WheelCollider>();
        _wheelCollider_BR = GameObject.FindGameObjectWithTag("PlayerCar").transform.Find("Wheel Colliders/Wheel_BR").GetComponent<RCC_WheelCollider>();
    }

}
