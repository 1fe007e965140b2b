/*
 * Exercises the garage that GarageScene builds, with a TextNote added. The character is moved with
 * Host's joystick axes, and the tests check HumanController's buttons and its static fields.
 * GarageSelectTests then drives GarageSelect, with Money held in PlayerPrefs. SelectedCar,
 * SelectedBike, JumpBool and LookingCloth are statics, so a test sets the ones it reads before
 * acting. GarageSelectTests moves between scenes, so each Open wires a fresh GarageSelect.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class GarageTests : GarageScene
{
    /// <summary>
    /// Looked up anew on each read, so it reaches the TextNote of whatever scene is current.
    /// </summary>
    Text Note => Object.FindObjectOfType<TextNote>().GetComponent<Text>();

    void BuildGarageWithNote()
    {
        BuildGarage();
        Make("TextNote", null, typeof(Text), typeof(TextNote));
        // These are static, so a value left by an earlier test would otherwise carry into this
        // one.
        HumanController.SelectedCar = 0;
        HumanController.JumpBool = false;
    }

    [Fact]
    public void TheJoystickWalksRelativeToTheCameraAndTheCarClothShowsLookCar()
    {
        BuildGarageWithNote();
        // The camera looks along +x, tilted 30 degrees down at the character.
        MainCamera.transform.eulerAngles = new Vector3(30, 90, 0);
        Frames();
        Host.SetAxis("Vertical", 1);
        Frames(10);
        // The expected 10 * 0.02 * 6 = 1.2 along +x shows that forward input follows the camera's
        // 90 degree yaw, while its 30 degree tilt adds nothing to y.
        Assert.Equal(new Vector3(10 * 0.02f * 6, 0, 0), Human.transform.position);
        Assert.Equal(1, Controller.HumanAnimator.GetFloat("Blend"), 3);
        Host.SetAxis("Vertical", 0);
        Frames();
        Assert.Equal(0, Controller.HumanAnimator.GetFloat("Blend"));
        Assert.False(Controller.LookCar_Button.activeSelf);

        // The camera now faces +z, so walking forward heads for the cloth at z = 6.
        MainCamera.transform.eulerAngles = new Vector3(30, 0, 0);
        Human.transform.position = Vector3.zero;
        WalkToCar();
        Assert.True(Controller.LookCar_Button.activeSelf);
        Assert.Same(Cloth, HumanController.LookingCloth);
        Assert.Same(Body, HumanController.carBody_Obj);
        Assert.Same(Body.GetComponent<MeshRenderer>().material, HumanController.bodyMaterial);
        // 1 is the index of the shown model, "Sahin_withDoor", in spawn.Cars, after
        // "Aventador_withDoor" at 0.
        Assert.Equal(1, HumanController.SelectedCar);

        // Leaving the trigger in one step must hide LookCar by the next frame.
        Human.transform.position = Vector3.zero;
        Frames();
        Assert.False(Controller.LookCar_Button.activeSelf);
    }

    [Fact]
    public void SetTagMakesTheHumanThePlayerAndAllHumanJumpJumpsEveryWalkerOnce()
    {
        BuildGarageWithNote();
        // Left inactive, so the test shows that SetTag both activates the human and tags it
        // Player.
        Human.SetActive(false);
        var characters = Add<Characters>("Characters");
        characters.human = Human;
        characters.SetTag();
        Assert.Same(Human, Menu.Player_Obj);
        Assert.True(Human.activeSelf && Human.CompareTag("Player"));

        // A copied second walker shows that AllHumanJump reaches every character, not only the
        // player.
        GameObject other = Object.Instantiate(Human, new Vector3(5, 0, 0), Quaternion.identity);
        Frames(2);
        characters.AllHumanJump();
        Frames(10);
        Assert.True(Human.transform.position.y > 1 && other.transform.position.y > 1);
        Frames(50);
        Assert.Equal(0, Human.transform.position.y + other.transform.position.y, 4);
    }

    [Fact]
    public void ABikeTriggerOffersSelectBikeWhichPicksThatBikeWithItsNote()
    {
        BuildGarageWithNote();
        HumanController.SelectedBike = 0;
        // Named "Bike2", which is index 1 of spawn.Bikes, so selecting it sets SelectedBike to 1.
        GameObject bike = Make("Bike2");
        bike.transform.position = new Vector3(4, 1, 0);
        var body = Add<BoxCollider>("BodyBike", bike.transform);
        body.isTrigger = true;
        body.size = new Vector3(1, 2, 2);
        Frames();
        Assert.False(Controller.SelectBike_Button.activeSelf);
        // Walking +x for 30 frames takes the character from the origin into the trigger centred at
        // x = 4.
        Host.SetAxis("Horizontal", 1);
        Frames(30);
        Assert.True(Controller.SelectBike_Button.activeSelf);
        Assert.True(Program.Click("SelectBike"));
        Assert.Equal(1, HumanController.SelectedBike);
        Assert.True(Note.enabled);
        Assert.Equal("Motorcycle selected,Now enter the car.", Note.text);
        Host.SetAxis("Horizontal", -1);
        Frames(30);
        Assert.False(Controller.SelectBike_Button.activeSelf);
    }
}

public class GarageSelectTests : GameTest
{
    GarageSelect select;
    GameObject lock1, lock2;
    static string Scene => SceneManager.GetActiveScene().name;

    void Open(int money)
    {
        PlayerPrefs.SetInt("Money", money);
        Make("TextNote", null, typeof(Text), typeof(TextNote));
        select = Add<GarageSelect>("GarageSelect");
        select.Loading = Make("Loading");
        select.Loading.SetActive(false);
        select.Lock1 = lock1 = Make("Lock1");
        select.Lock2 = lock2 = Make("Lock2");
        Frames();
    }

    void Select(string garage)
    {
        // SelectGarage is handed a bare Button named for the garage.
        select.SelectGarage(Add<Button>(garage));
        Frames();
    }

    [Fact]
    public void AFreeGarageLoadsByItsButtonAndGarage2IsBoughtOnce()
    {
        Open(300000);
        Select("Garage");
        // Garage is free: it loads at once and is stored as the chosen garage.
        Assert.Equal("Garage", Scene);
        Assert.Equal("Garage", PlayerPrefs.GetString("SelectedGarageName"));
        Assert.True(PlayerPrefsX.GetBool("isSelectedGarage"));

        // Loading Garage replaced the scene, so the menu scene is reloaded and GarageSelect is
        // rewired before the second choice.
        SceneManager.LoadScene("GarageMenu");
        Frames();
        Open(300000);
        Select("Garage2");
        Assert.Equal("Garage2", Scene);
        // 300000 - 250000 = 50000, so Garage2 costs 250000. Buying it flags it owned and destroys
        // both locks, which Unity's == null reports.
        Assert.Equal(50000, PlayerPrefs.GetInt("Money"));
        Assert.True(PlayerPrefsX.GetBool("Garage2") && lock1 == null && lock2 == null);
        Assert.Equal("Garage2", PlayerPrefs.GetString("SelectedGarageName"));
    }

    [Fact]
    public void TooLittleMoneyOnlyGivesTheNoteAndAnOwnedGarage2LoadsFree()
    {
        // 249999 is one short of the 250000 price.
        Open(249999);
        Select("Garage2");
        Assert.Equal("Characters", Scene);
        Assert.Equal(249999, PlayerPrefs.GetInt("Money"));
        Assert.True(lock1 != null && !select.Loading.activeSelf);
        Assert.Equal("Money is not enough.", Object.FindObjectOfType<TextNote>().GetComponent<Text>().text);

        PlayerPrefsX.SetBool("Garage2", true);
        Relaunch();
        Open(260000);
        Assert.True(lock1 == null && lock2 == null);
        Select("Garage2");
        Assert.Equal("Garage2", Scene);
        // An owned Garage2 loads without charge, and Money stays at 260000.
        Assert.Equal(260000, PlayerPrefs.GetInt("Money"));
    }
}
