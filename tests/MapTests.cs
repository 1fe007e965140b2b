/*
 * Runs the map scripts against objects built by hand. ModeManager and ModeSystem react to the
 * static ModeManager.usingMode, and CarSpawn instantiates the selected car and bike from
 * registered assets. DriftPoint counts points from RCC_CarControllerV3.driftingNow over fixed
 * quarter-second frames. WaterDriving and FixRotationVehicle act on cars made by PlayerCar. Mode,
 * selection and drift state are statics, so each test sets them before building, and loops call
 * Relaunch to start each case afresh.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Modes, car spawn and driving helpers in a map.
public class MapTests : GameTest
{
    /// <summary>
    /// Registered as an asset so spawn scripts can instantiate it; the tests find its copies under
    /// the "(Clone)" suffix.
    /// </summary>
    static GameObject Asset(string name) { GameObject prefab = Make(name); Host.MakeAsset(prefab); return prefab; }

    // A map as ModeSystem meets it: the note line, a camera facing a wall, the surf board, the buildings.
    static void BuildMap(string scene = null)
    {
        var modes = Make("ModeSystem", null, typeof(ModeSystem), typeof(PortalSystem));
        // Left disabled but given its portal prefab; the tests check that only Portal mode ends
        // with a portal.
        modes.GetComponent<PortalSystem>().enabled = false;
        modes.GetComponent<PortalSystem>().portal = Asset("Portal");
        Make("TextNote", null, typeof(Text), typeof(TextNote));
        var camera = Make("Main Camera", null, typeof(Camera));
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 1, -10);
        // A unit box at z = 0, so its front face lies at z = -0.5 in the path of a centre click
        // from the camera at (0, 1, -10).
        Add<BoxCollider>("Wall").transform.position = new Vector3(0, 1, 0);
        Make("Board", Make("Surf").transform).SetActive(false);
        Make("Buildings", null, typeof(MeshRenderer));
    }

    static Text Note => Object.FindObjectOfType<TextNote>().GetComponent<Text>();

    static GameObject ClickCentre()
    {
        Host.Pointer(new Vector2(640, 360));
        Frames();
        // Null when the click opened no portal.
        return GameObject.Find("Portal(Clone)");
    }

    [Fact]
    public void ModesCycleAndPortalModeOpensAPortalWhereClicked()
    {
        var manager = Add<ModeManager>("ModeManager");
        manager.Modes = new[] { "Normal", "Portal", "Surf", "Night" };
        manager.colorTextModes = new[] { Color.white, new Color(0, 0, 1), new Color(0, 1, 1), Color.black };
        manager.textMode = Add<Text>("Mode");
        // A stale Night is set so the first frame can show the manager resetting usingMode to
        // Normal.
        ModeManager.usingMode = "Night";
        Frames();
        Assert.Equal("Normal", ModeManager.usingMode);

        // Stepping back from Normal wraps to the last mode, Night. Two steps forward then go from
        // Night to Normal to Portal, and the label's text and colour follow each step.
        manager.ChangeMode(false);
        Assert.Equal(("Night", "Night", Color.black), (ModeManager.usingMode, manager.textMode.text, manager.textMode.color));
        manager.ChangeMode(true);
        manager.ChangeMode(true);
        Assert.Equal(("Portal", "Portal", new Color(0, 0, 1)), (ModeManager.usingMode, manager.textMode.text, manager.textMode.color));

        // BuildMap runs once City has loaded, so ModeSystem meets the map objects in the new
        // scene.
        Host.SceneLoaded = BuildMap;
        SceneManager.LoadScene("City");
        Frames(2);
        Assert.Equal((true, "Click on objects to open portal."), (Note.enabled, Note.text));
        // The click hits the wall's front face, so the portal opens at (0, 1, -0.5).
        Assert.Equal(new Vector3(0, 1, -0.5f), ClickCentre().transform.position);
    }

    [Fact]
    public void SurfAndNightChangeTheMapOtherModesDoNot()
    {
        // Race is not among the manager's modes and is expected to change the map no more than
        // Normal does.
        foreach (string mode in new[] { "Surf", "Night", "Normal", "Race" })
        {
            Relaunch();
            ModeManager.usingMode = mode;
            BuildMap();
            Frames();
            Assert.Equal(mode == "Surf", GameObject.Find("Surf").transform.GetChild(0).gameObject.activeSelf);
            Assert.Equal(mode == "Surf" ? "Let's Surf!" : null, Note.enabled ? Note.text : null);
            Assert.Equal(mode == "Night" ? "Buildings_Night" : null, GameObject.Find("Buildings").GetComponent<MeshRenderer>().sharedMaterial?.name);
            // None of these modes is Portal, so a centre click never opens a portal.
            Assert.Null(ClickCentre());
        }
    }

    static RCC_Camera BuildSpawn()
    {
        var camera = Add<RCC_Camera>("RCCCamera");
        var spawn = Add<CarSpawn>("CarSpawn");
        spawn.transform.position = new Vector3(5, 0, 3);
        spawn.Cars = new[] { Asset("Car1"), Asset("Car2") };
        spawn.Bikes = new[] { Asset("Bike1"), Asset("Bike2"), Asset("Bike3") };
        return camera;
    }

    [Fact]
    public void SpawnPlacesTheSelectedCarAndInNormalModeTheBike()
    {
        (HumanController.SelectedCar, HumanController.SelectedBike, ModeManager.usingMode) = (1, 2, "Normal");
        // SelectedCar 1 and SelectedBike 2 pick Car2 and Bike3. The car appears at the spawn, and
        // the bike 4 further along x, at (9, 0, 3).
        RCC_Camera camera = BuildSpawn();
        Frames();
        GameObject car = GameObject.Find("Car2(Clone)");
        Assert.Equal(new Vector3(5, 0, 3), car.transform.position);
        Assert.Equal(new Vector3(9, 0, 3), GameObject.Find("Bike3(Clone)").transform.position);
        // The RCC camera is handed the spawned car, and its object is left inactive.
        Assert.Equal((car, false), (camera.playerCar, camera.gameObject.activeSelf));

        Relaunch();
        // In Surf mode the car still spawns but the bike does not.
        ModeManager.usingMode = "Surf";
        BuildSpawn();
        Frames();
        Assert.Equal((true, false), (GameObject.Find("Car2(Clone)") != null, GameObject.Find("Bike3(Clone)") != null));
    }

    [Fact]
    public void DriftEarnsPointsTimesTheMultiplierPaidAfterTheFade()
    {
        var drift = Add<DriftPoint>("Drift");
        (drift.pointText, drift.totalPointText, drift.multiplyText) = (Add<Text>("Point"), Add<Text>("Total"), Add<Text>("Multiply"));
        (drift.BackGround, drift.Fill, drift.MultiplyPanel) = (Add<Image>("BackGround"), Add<Image>("Fill"), Add<Image>("Panel"));
        drift.DriftSlider = Add<Slider>("Slider");
        drift.DriftSlider.maxValue = 150;
        RCC_CarControllerV3.driftingNow = true;
        // With quarter-second frames, the first drifting frame adds nothing, and by the second
        // 13.75 points show.
        Frames(1, 0.25f);
        Assert.Equal(0, drift.point);
        Frames(1, 0.25f);
        Assert.Equal((13.75f, true), (drift.point, drift.pointText.gameObject.activeSelf));
        // x2 past 150, x3 past 450.
        Frames(22, 0.25f);
        // After 24 frames there are 495 points. Past 450 the multiplier is x3, and the slider's
        // range moves to 450..1350.
        Assert.Equal(495f, drift.point);
        Assert.Equal(("x3", 450f, 1350f), (drift.multiplyText.text, drift.DriftSlider.minValue, drift.DriftSlider.maxValue));

        // Once drifting stops, 15 frames fade the text to half alpha and slide it to y = -10, with
        // nothing paid yet.
        RCC_CarControllerV3.driftingNow = false;
        Frames(15, 0.25f);
        Assert.Equal((0.5f, -10f, 0), (drift.pointText.color.a, drift.pointText.rectTransform.anchoredPosition.y, PlayerPrefs.GetInt("Money")));
        Frames(3, 0.25f);
        // Three frames later 495 * 3 = 1485 is paid into Money, and the multiplier and slider
        // reset to x1 and 150.
        Assert.Equal((1485, "1485", "x1", 150f), (PlayerPrefs.GetInt("Money"), drift.totalPointText.text, drift.multiplyText.text, drift.DriftSlider.maxValue));
        Assert.False(drift.pointText.gameObject.activeSelf);
        // The point text returns to full alpha at y = 0 and the panel to alpha 0.4, ready for the
        // next drift.
        Assert.Equal((1f, 0f, 0.4f), (drift.pointText.color.a, drift.pointText.rectTransform.anchoredPosition.y, drift.MultiplyPanel.color.a));
    }

    /// <summary>
    /// Rolled by roll degrees about z and tagged with tag. It has four RCC wheel colliders under
    /// "Wheel Colliders".
    /// </summary>
    static Transform PlayerCar(float roll, string tag = "PlayerCar")
    {
        var car = Make("Car", null, typeof(RCC_CarControllerV3), typeof(FixRotationVehicle));
        car.tag = tag;
        car.transform.eulerAngles = new Vector3(0, 0, roll);
        Transform wheels = Make("Wheel Colliders", car.transform).transform;
        foreach (string w in new[] { "FL", "FR", "BL", "BR" }) Add<RCC_WheelCollider>("Wheel_" + w, wheels);
        return car.transform;
    }

    [Fact]
    public void FourWheelsInWaterSoftenTheHelpers()
    {
        var car = PlayerCar(0).GetComponent<RCC_CarControllerV3>();
        var wheels = car.GetComponentsInChildren<RCC_WheelCollider>();
        (car.steerHelperLinearVelStrength, car.steerHelperAngularVelStrength, car.tractionHelperStrength) = (1, 0.9f, 0.7f);
        var water = Add<WaterDriving>("Water");
        (float, float, float, bool) Helpers() => (car.steerHelperLinearVelStrength, car.steerHelperAngularVelStrength, car.tractionHelperStrength, WaterDriving.isCarinWater);

        foreach (var w in wheels) w.isWheelinWater = true;
        Frames();
        // With all four wheels in water, the helper strengths drop to 0.8, 0.5 and 0.1 and the
        // static flag is set.
        Assert.Equal((0.8f, 0.5f, 0.1f, true), Helpers());
        wheels[3].isWheelinWater = false;
        Frames();
        // One wheel out of the water restores the strengths set before: 1, 0.9 and 0.7.
        Assert.Equal((1f, 0.9f, 0.7f, false), Helpers());
        wheels[3].isWheelinWater = true;
        Frames();
        // Destroying WaterDriving while the car is in water must still clear the static flag.
        Object.Destroy(water);
        Frames();
        Assert.False(WaterDriving.isCarinWater);
    }

    [Fact]
    public void PlayerCarRolledPast80DegreesIsLifted()
    {
        Transform[] cars = { PlayerCar(90), PlayerCar(-100), PlayerCar(-75), PlayerCar(90, "Untagged") };
        Frames(4, 0.05f);
        // Only PlayerCar-tagged cars rolled past 80 degrees either way (90 and -100) rise. The -75
        // car and the untagged one stay put. Four 0.05 s frames give y = 4.
        Assert.Equal(new[] { 4f, 4f, 0f, 0f }, cars.Select(c => c.position.y));
        Frames(7, 0.05f);
        Assert.Equal(new[] { 8f, 8f, 0f, 0f }, cars.Select(c => c.position.y));
        // Seven more frames lift them to y = 8, and the first car has also moved to 4 on x and z.
        Assert.Equal(new Vector3(4, 8, 4), cars[0].position);
    }
}
