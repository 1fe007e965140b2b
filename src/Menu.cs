/*
 * Drives the main menu and the walk-around car showroom. Start reads saved state (the paint
 * allowance and bought maps) and hides the phone and human controls, and button handlers then
 * toggle panels. Maps open by setting BlackScreen.SceneName and activating Black instead of
 * loading directly. Inspecting a car needs HumanController.LookingCloth to have the detailed model
 * as its first child, with a child named Body. The paint, characters and garage actions check the
 * video ad switch before spending a paint right.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using uCPf;

public class Menu : MonoBehaviour
{
    public GameObject Camera, Player, Menu_Obj, HumanControllers_Obj, Credits_Obj, Scenes_Obj, CarPaint_Obj, PaintButton_Obj, SelectCarButton_Obj, Characters_Obj, PhonoSystem_Obj, Joystick_Obj, Jump_Obj, LookCarButton_Obj, CloseCarButton_Obj, BuyCarButton_Obj, CarValue_Obj;
    public static GameObject Player_Obj;
    public GameObject Black;
    public static Material PaintBody;
    public static string carNameSet;
    public float ColorTime;
    private bool TimeBool, ChangeBool = true;
    private ColorPicker colorPicker;
    [HideInInspector]
    public string oyunURL;
    AsyncOperation async;
    public static bool isLoadedScene;
    public PaintCar paintCar;
    public Settings settings;
    public Color bodyTextureColor;
    public GameObject Desert2, SnowyMountain;
    public Text MoneyText;
    void Start()
    {
        oyunURL = settings.OyunURL;
        PhonoSystem_Obj.SetActive(false);
        // Seeds the paint allowance on first launch before any paint button can be used.
        RemainingPaintCount();
        HumanControllers_Obj.SetActive(false);
        // timeScale is global and survives scene loads, so a value left by another scene would
        // otherwise carry into the menu.
        Time.timeScale = 1;
        GetBoughtMaps();
    }
    public void StartButton()
    {
        PhonoSystem_Obj.SetActive(true);
        Characters_Obj.GetComponent<Characters>().SetTag();
        Menu_Obj.SetActive(false);
        HumanControllers_Obj.SetActive(true);
    }
    void RemainingPaintCount()
    {
        // BoyamaBaslangic is a first-run flag: the first launch grants exactly one paint right and
        // sets it, so later launches keep whatever count is stored; BoyamaHakki("Guncelle") runs
        // on every start either way.
        if (!PlayerPrefsX.GetBool("BoyamaBaslangic"))
        {
            PlayerPrefs.SetInt("RemainingPaintCount", 1);
            PlayerPrefsX.SetBool("BoyamaBaslangic", true);
        }
        paintCar.BoyamaHakki("Guncelle");
    }


    public void Enter()
    {
        PhonoSystem_Obj.SetActive(false);
        Scenes_Obj.SetActive(true);
    }
    public void Exit()
    {
        Application.Quit();
    }

    public void Scenes_Passive()
    {
        Scenes_Obj.SetActive(false);
      
    }
    public void OpenScene(Button buton)
    {
        // These two maps are paid: each costs 100000 and ownership is stored under the button's
        // own name, the key GetBoughtMaps reads. The first click only buys (150000 becomes 50000,
        // the label shows "$50000" and the button's children are destroyed); a later click on an
        // owned map loads it.
        if (buton.name == "SnowyMountains" || buton.name == "Desert2")
        {
            if (!PlayerPrefsX.GetBool(buton.name))
            {
                if (PlayerPrefs.GetInt("Money") >= 100000)
                {
                    PlayerPrefs.SetInt("Money", PlayerPrefs.GetInt("Money") - 100000);
                    PlayerPrefsX.SetBool(buton.name, true);
                    MoneyText.text = "$" + PlayerPrefs.GetInt("Money").ToString();
                    // Destroy is deferred to the end of the frame, so childCount stays fixed while
                    // this loop runs.
                    for (int i = 0; i < buton.transform.childCount; i++)
                    {
                        Destroy(buton.transform.GetChild(i).gameObject);
                    }
                }
                else
                {
                    TextNote.TextNotification("Money is not enough.", 1);
                }
            }
            else
            {
                BlackScreen.SceneName = buton.name;
                Black.SetActive(true);
            }



        }
        else
        {
            // Free maps depend on the mode chosen in ModeManager: in Night mode only City is
            // allowed, and it loads City_Night instead of City.
            if (ModeManager.usingMode == "Night")
            {

                if (buton.name == "City")
                {
                    BlackScreen.SceneName = "City_Night";
                    Black.SetActive(true);
                }
                else
                {
                    TextNote.TextNotification("Night mode is only active in the city map.", 3);
                }

            }
            else
            {
                BlackScreen.SceneName = buton.name;
                Black.SetActive(true);
            }
        }
    }
    public void ChangeScenetoCharacters()
    {
        // With video ads off nothing is checked or spent; with them on, BoyamaHakki("Azalt") is
        // called and a false result stops here. ChangeScenetoGarageMenu and Paint start with the
        // same guard.
        if (!ReklamSikligiAyarlama.VideoOnOff)
        {
        }
        else if (!paintCar.BoyamaHakki("Azalt") && ReklamSikligiAyarlama.VideoOnOff)
        {
            return;
        }
        CharacterMenu.isComeOtherScene = true;
        BlackScreen.SceneName = "Characters";
        Black.SetActive(true);
    }
    public void ChangeScenetoGarageMenu()
    {
        if (!ReklamSikligiAyarlama.VideoOnOff)
        {
        }
        else if (!paintCar.BoyamaHakki("Azalt") && ReklamSikligiAyarlama.VideoOnOff)
        {
            return;
        }
        BlackScreen.SceneName = "GarageMenu";
        Black.SetActive(true);


    }
    public void Paint()
    {
        if (!ReklamSikligiAyarlama.VideoOnOff)
        {
        }
        else if (!paintCar.BoyamaHakki("Azalt") && ReklamSikligiAyarlama.VideoOnOff)
        {
            return;
        }
        PhonoSystem_Obj.SetActive(false);
        HumanControllers_Obj.SetActive(false);
        CarPaint_Obj.SetActive(true);
        Player_Obj.SetActive(false);
        // PaintBack reverses each toggle and passes the same material and body object to
        // ExitPaintingCar, so the two calls must stay paired.
        paintCar.EnterPaintingCar(HumanController.bodyMaterial, HumanController.carBody_Obj);
    }
    public void PaintBack()
    {
        PhonoSystem_Obj.SetActive(true);
        HumanControllers_Obj.SetActive(true);
        CarPaint_Obj.SetActive(false);
        Player_Obj.SetActive(true);
        paintCar.ExitPaintingCar(HumanController.bodyMaterial, HumanController.carBody_Obj);

    }

    public void Rate()
    {
        Application.OpenURL(oyunURL);
    }

    public void Credits_ActivePasive(bool isActive)
    {
        Credits_Obj.SetActive(isActive);
    }
    public void HumanJump()
    {
        HumanController.JumpBool = true;
    }
    public void LookCar()
    {        
        GameObject LookingCar = HumanController.LookingCloth;
        // The outer car's mesh and collider are hidden and its first child, the detailed model, is
        // shown in their place; CloseCar reverses exactly these three steps.
        LookingCar.GetComponent<MeshRenderer>().enabled = false;
        LookingCar.GetComponent<BoxCollider>().enabled = false;
        LookingCar.transform.GetChild(0).gameObject.SetActive(true);
        Active_LookingCarButtons(true);
        GetBodyTexture();
        // ChangeCamera takes false when opening and true when closing, always with the same child
        // as target.
        paintCar.ChangeCamera(false, LookingCar.transform.GetChild(0).gameObject);
    }
    public void CloseCar()
    {
        GameObject LookingCar = HumanController.LookingCloth;
        LookingCar.GetComponent<MeshRenderer>().enabled = true;
        LookingCar.GetComponent<BoxCollider>().enabled = true;
        LookingCar.transform.GetChild(0).gameObject.SetActive(false);
        Active_LookingCarButtons(false);
        paintCar.ChangeCamera(true, LookingCar.transform.GetChild(0).gameObject);
    }
    public void BuyCar_activeButtons()
    {
        Active_LookingCarButtons(true);
    }
    /// <summary>
    /// Chooses the default flat body color from the first child's name. A name not listed leaves
    /// bodyTextureColor unchanged, so an unknown model gets the previous model's color, or the
    /// Inspector value on the first view.
    /// </summary>
    void BodyTextureColor()
    {
        switch (HumanController.LookingCloth.transform.GetChild(0).name)
        {
            case "Scirocco_withDoor":
                bodyTextureColor = new Color32(197, 197, 197, 255);
                break;
            case "M3-E46_withDoor":
                bodyTextureColor = new Color32(76, 151, 253, 255);
                break;
            case "Land-Cruiser-200_withDoor":
                bodyTextureColor = new Color32(94, 94, 94, 255);
                break;
            case "Skyline_withDoor":
                bodyTextureColor = new Color32(240, 150, 37, 255);
                break;
            case "Camaro_withDoor":
                bodyTextureColor = new Color32(255, 224, 53, 255);
                break;
            case "Passat_withDoor":
                bodyTextureColor = new Color32(108, 140, 167, 255);
                break;
            case "Sahin_withDoor":
                bodyTextureColor = new Color32(208, 57, 57, 255);
                break;
            case "Aventador_withDoor":
                bodyTextureColor = new Color32(94, 219, 110, 255);
                break;
            case "GranTurismo_withDoor":
                bodyTextureColor = new Color32(233, 233, 233, 255);
                break;
            case "S600_withDoor":
                bodyTextureColor = new Color32(83, 83, 83, 255);
                break;
            case "Chiron_withDoor":
                bodyTextureColor = new Color32(80, 142, 227, 255);
                break;
            case "i8_withDoor":
                bodyTextureColor = new Color32(221, 221, 221, 255);
                break;
            case "Megane-RS_withDoor":
                bodyTextureColor = new Color32(233, 184, 58, 255);
                break;
            case "Mustang-GT_withDoor":
                bodyTextureColor = new Color32(248, 67, 67, 255);
                break;
            case "Veyron_withDoor":
                bodyTextureColor = new Color32(53, 68, 92, 255);
                break;
        }
    }
    void GetBodyTexture()
    {
        GameObject Body = HumanController.LookingCloth.transform.GetChild(0).Find("Body").gameObject;
        MeshRenderer BodyRenderer = Body.GetComponent<MeshRenderer>();
        // The pref <model>_Texture marks that a PNG for the model exists in persistentDataPath.
        // The first view fills a 1024x1024 texture with the default color, writes it to that file,
        // applies it and sets the flag; later views only reload the file when the material has no
        // main texture yet.
        if (!PlayerPrefsX.GetBool(Body.transform.parent.name + "_Texture"))
        {
            string filePath = Application.persistentDataPath + "/" + Body.transform.parent.name + "_Texture.png";

            Texture2D t2d = new Texture2D(1024, 1024, TextureFormat.RGB24, false);
            BodyTextureColor();
            // Sets each of the 1048576 pixels one by one; Apply then uploads them all at once.
            for (int x = 0; x < t2d.width; x++)
            {
                for (int y = 0; y < t2d.height; y++)
                {
                    t2d.SetPixel(x, y, bodyTextureColor);
                }

            }
            t2d.Apply();
            System.IO.File.WriteAllBytes(filePath, t2d.EncodeToPNG());
            // Reading BodyRenderer.material gives this renderer its own material instance, so the
            // texture changes only this car.
            BodyRenderer.material.mainTexture = t2d;
            PlayerPrefsX.SetBool(Body.transform.parent.name + "_Texture", true);
        }
        else
        {
            if (BodyRenderer.material.mainTexture == null)
            {
                // LoadImage replaces the placeholder size and format with those of the stored PNG.
                Texture2D t2d = new Texture2D(1024, 1024, TextureFormat.RGB24, false);

                t2d.LoadImage(System.IO.File.ReadAllBytes(Application.persistentDataPath + "/" + Body.transform.parent.name + "_Texture.png"));
                BodyRenderer.material.mainTexture = t2d;
            }
            else
            {
                return;
            }

        }
    }

    void Active_LookingCarButtons(bool isOpen)
    {
        GameObject LookingCloth = HumanController.LookingCloth.transform.GetChild(0).gameObject;
        if (isOpen)
        {
            Joystick_Obj.SetActive(false);
            Jump_Obj.SetActive(false);
            PhonoSystem_Obj.SetActive(false);
            LookCarButton_Obj.SetActive(false);
            PaintButton_Obj.SetActive(true);
            Player_Obj.SetActive(false);
            CloseCarButton_Obj.SetActive(true);

            // Car ownership is stored under the model object's name: owned cars show Select,
            // others show Buy and the value object.
            if (PlayerPrefsX.GetBool(LookingCloth.name))
            {
                SelectCarButton_Obj.SetActive(true);
                BuyCarButton_Obj.SetActive(false);
                CarValue_Obj.SetActive(false);
            }
            else
            {
                SelectCarButton_Obj.SetActive(false);
                BuyCarButton_Obj.SetActive(true);
                CarValue_Obj.SetActive(true);
            }
        }
        else
        {
            // Closing hides every inspect-only button whatever the ownership.
            Joystick_Obj.SetActive(true);
            Jump_Obj.SetActive(true);
            PhonoSystem_Obj.SetActive(true);
            LookCarButton_Obj.SetActive(true);
            SelectCarButton_Obj.SetActive(false);
            PaintButton_Obj.SetActive(false);
            Player_Obj.SetActive(true);
            CloseCarButton_Obj.SetActive(false);
            BuyCarButton_Obj.SetActive(false);
            CarValue_Obj.SetActive(false);
        }
    }
    void GetBoughtMaps()
    {
        // Destroys the children of each bought map's button, the same objects OpenScene removes
        // right after a purchase.
        if (PlayerPrefsX.GetBool("SnowyMountains"))
        {
            for (int i = 0; i < SnowyMountain.transform.childCount; i++)
            {
                Destroy(SnowyMountain.transform.GetChild(i).gameObject);
            }
        }
        if (PlayerPrefsX.GetBool("Desert2"))
        {
            for (int i = 0; i < Desert2.transform.childCount; i++)
            {
                Destroy(Desert2.transform.GetChild(i).gameObject);
            }
        }
    }
}
