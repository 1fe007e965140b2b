/*
 * Walks a character with a CharacterController. It reads CnInputManager axes relative to the main
 * camera and applies gravity and a shared static jump flag. Touching objects tagged "CarCloth" or
 * named with "BodyBike" shows buttons and records, in static fields, which car or bike was
 * touched. Start first fills carNames and bikeNames from the CarSpawn component and hides every
 * button.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class HumanController : MonoBehaviour
{
    CharacterController controller;
    public Animator HumanAnimator;
    Transform _mainCameraTransform;
    Transform _transform;
    public string SceneName;
    int CarCount;

    public GameObject SelectCar_Button;
    public GameObject Paint_Button;
    public GameObject Scenes_Obj;
    public GameObject SelectBike_Button;
    public GameObject LookCar_Button;
    public GameObject CloseCar_Button;
    public GameObject BuyCar_Button;
    public GameObject CarValue_Text;

    public float speed = 6;
    public float jumpSpeed = 8;
    public float gravity = 20;
    Vector3 inputVector = Vector3.zero;
    Vector3 movementVector = Vector3.zero;
    public static int SelectedCar = 0;
    public static bool JumpBool;
    public static Material bodyMaterial;
    public static GameObject carBody_Obj;
    public GameObject CarSpawn_Obj;
    public string[] carNames;
    public static int SelectedBike;
    int touchedBike;
    public string[] bikeNames;
    public static GameObject LookingCloth;

    void Start()
    {
        // The car count is the length of the saved "SellBuy_CarSelect" bool array.
        CarCount = PlayerPrefsX.GetBoolArray("SellBuy_CarSelect").Length;
        SceneName = Application.loadedLevelName;

        _transform = GetComponent<Transform>();
        controller = GetComponent<CharacterController>();
        _mainCameraTransform = Camera.main.GetComponent<Transform>();
        CarNameDetecting();

        SelectCar_Button.SetActive(false);
        Paint_Button.SetActive(false);
        SelectBike_Button.SetActive(false);
        LookCar_Button.SetActive(false);
        CloseCar_Button.SetActive(false);
        BuyCar_Button.SetActive(false);
        CarValue_Text.SetActive(false);
    }

    void Update()
    {
        print(SelectedCar);
        if (controller.isGrounded)
        {
            movementVector = Vector3.zero;

            inputVector.x = CnControls.CnInputManager.GetAxis("Horizontal");
            // Vertical velocity restarts at zero on every grounded frame, and gravity then pulls
            // it slightly down, which keeps the controller pressed onto the ground.
            inputVector.y = 0;
            inputVector.z = CnControls.CnInputManager.GetAxis("Vertical");
            HumanAnimator.SetBool("IsGrounded", true);

            if (inputVector.sqrMagnitude > 0.001f)
            {
                // Movement is camera-relative. Y is flattened and the input's length restored, so a
                // tilted camera neither slows nor lifts the walk.
                movementVector = _mainCameraTransform.TransformDirection(inputVector);
                movementVector.y = 0;
                movementVector = movementVector.normalized * inputVector.magnitude;
                _transform.forward = movementVector;
                movementVector *= speed;
            }
            // Blend equals the stick's magnitude, for example 0.5 at half tilt, and 0 when input
            // is below the dead zone.
            HumanAnimator.SetFloat("Blend", movementVector.magnitude / speed);

            if (JumpBool)
            {
                // At 8 up and 20 gravity, the jump rises for about 0.4 seconds.
                inputVector.y = jumpSpeed;
                HumanAnimator.SetBool("IsGrounded", false);
            }
        }
        inputVector.y -= gravity * Time.deltaTime;
        // While airborne, movementVector keeps its value from the last grounded frame, so the
        // character keeps moving in the takeoff direction.
        controller.Move((movementVector + new Vector3(0, inputVector.y, 0)) * Time.deltaTime);
    }

    // JumpBool is cleared only after every controller's Update, so each grounded one jumps for it.
    void LateUpdate()
    {
        JumpBool = false;
    }

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "CarCloth")
        {
            LookCar_Button.SetActive(true);
            LookingCloth = col.gameObject;
            // Renderer.material gives this renderer its own material instance, which is stored
            // statically along with the body object.
            bodyMaterial = col.transform.GetChild(0).Find("Body").GetComponent<MeshRenderer>().material;
            carBody_Obj = col.transform.GetChild(0).Find("Body").gameObject;

            // The last matching name wins. If none matches, SelectedCar keeps its earlier value.
            for (int i = 0; i < carNames.Length; i++)
            {
                if (col.transform.GetChild(0).name == carNames[i])
                {
                    SelectedCar = i;
                }
            }
        }
        else if (col.gameObject.name.IndexOf("BodyBike") != -1)
        {
            for (int i = 0; i < 3; i++)
            {
                // Bikes are matched by the root object's name against the first three bikeNames
                // entries.
                if (col.transform.root.name == bikeNames[i])
                {
                    touchedBike = i;
                }
            }
            SelectBike_Button.SetActive(true);
        }
    }

    void OnTriggerExit(Collider col)
    {
        if (col.gameObject.tag == "CarCloth")
        {
            // Leaving the trigger hides the button but keeps the static car references from the
            // last entry.
            LookCar_Button.SetActive(false);
        }
        else if (col.gameObject.name.IndexOf("BodyBike") != -1)
        {
            SelectBike_Button.SetActive(false);
        }
    }

    #region Buttons
    public void Jump()
    {
        JumpBool = true;
    }

    void CarNameDetecting()
    {
        // Both arrays are sized to CarSpawn's lists, so indexes here match CarSpawn's Cars and
        // Bikes.
        carNames = new string[CarSpawn_Obj.GetComponent<CarSpawn>().Cars.Length];
        bikeNames = new string[CarSpawn_Obj.GetComponent<CarSpawn>().Bikes.Length];
        for (int i = 0; i < carNames.Length; i++)
        {
            carNames[i] = CarSpawn_Obj.GetComponent<CarSpawn>().Cars[i].name;
        }
        for (int i = 0; i < 3; i++)
        {
            bikeNames[i] = CarSpawn_Obj.GetComponent<CarSpawn>().Bikes[i].name;
        }
    }
    
    public void SelectBike()
    {
        // This copies the most recently touched bike into the static selection, which stays set
        // across scene loads.
        SelectedBike = touchedBike;
        print(SelectedBike);
        TextNote.TextNotification("Motorcycle selected,Now enter the car.",1);
    }
    #endregion
}
