/*
 * Drives the garage menu scripts end to end. Build wires Menu, Phone, BuyCar, PaintCar and
 * TexturePainter onto the garage scene. EnterGarageAndLook walks to the display car and opens it.
 * Money, paints left, bought maps and cars, and saved textures live in PlayerPrefs and
 * PlayerPrefsX, so Relaunch followed by Build checks what a later run sees. Painting turns a
 * touch, seen through the car camera, into a uv point on the Body quad. Each point adds a stamp
 * under the brush container, and stamps are baked into a 64-pixel texture.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using uCPf;
using Xunit;

/// <summary>The garage with its menu, phone, paint, buy, note and fade objects wired as the scene holds them.</summary>
public class MenuTests : GarageScene
{
    Menu menu;
    PaintCar paint;
    TexturePainter painter;
    BuyCar buy;
    Phone phone;
    GameObject carCam, black, container;
    Text note;

    // From the car camera, a quarter screen up is a quarter of the body's uv up.
    static readonly Vector2 Upper = new Vector2(640, 540), UpperRight = new Vector2(740, 540);
    const string Entities = "TexturePainter/EntityPrefabs/";
    /// <summary>
    /// Paints left, read from PlayerPrefs on each use.
    /// </summary>
    static int Paints => PlayerPrefs.GetInt("RemainingPaintCount");
    static int Money => PlayerPrefs.GetInt("Money");

    void Build()
    {
        BuildGarage();
        // Resets the statics that earlier tests change: videos on, Normal mode, the paint brush,
        // no painting and no pointer over UI.
        ReklamSikligiAyarlama.VideoOnOff = true;
        ModeManager.usingMode = "Normal";
        TexturePainter.mode = Painter_BrushMode.PAINT;
        TexturePainter.isDoAction = TexturePainter.isPainting = false;
        Host.PointerOverUI = false;
        Make("EventSystem", null, typeof(EventSystem));
        note = Make("Note", null, typeof(Text), typeof(TextNote)).GetComponent<Text>();
        menu = Add<Menu>("Menu");
        // Rate opens this URL, which the first test finds in Host's log.
        menu.settings = new Settings { OyunURL = "https://example.org/game" };
        menu.SelectCarButton_Obj = Controller.SelectCar_Button;
        menu.PaintButton_Obj = Controller.Paint_Button;
        menu.LookCarButton_Obj = Controller.LookCar_Button;
        menu.CloseCarButton_Obj = Controller.CloseCar_Button;
        menu.BuyCarButton_Obj = Controller.BuyCar_Button;
        menu.CarValue_Obj = Controller.CarValue_Text;
        menu.SnowyMountain = Make("SnowyMountains", null, typeof(Button));
        menu.Desert2 = Make("Desert2", null, typeof(Button));
        // Each map button gets a Lock child; a bought map loses it.
        foreach (var map in new[] { menu.SnowyMountain, menu.Desert2 }) Make("Lock", map.transform);
        menu.Characters_Obj = Make("Characters", null, typeof(Characters));
        menu.Characters_Obj.GetComponent<Characters>().human = Human;
        phone = Add<Phone>("PhoneSystem");
        phone.PhonePanel = Make("PhonePanel", phone.transform);
        phone.PhonePanel.SetActive(false);
        menu.PhonoSystem_Obj = phone.gameObject;
        black = menu.Black = Make("Black", null, typeof(Image), typeof(BlackScreen));
        black.SetActive(false);
        menu.CarPaint_Obj = Make("CarPaint");
        menu.CarPaint_Obj.SetActive(false);
        // Every public instance GameObject field of Menu still null gets an object named for the
        // field, so Menu never meets a null one. Fields wired above are kept.
        foreach (var f in typeof(Menu).GetFields().Where(f => !f.IsStatic && f.FieldType == typeof(GameObject) && f.GetValue(menu) == null))
            f.SetValue(menu, Make(f.Name));

        buy = Add<BuyCar>("BuyCar");
        // BuyCar and Menu share one money label.
        buy.moneyText = menu.MoneyText = Add<Text>("Money");
        buy.carValueText = Add<Text>("CarValueText");

        carCam = Make("CarCamera", null, typeof(Camera));
        // The camera sits sqrt(3) in front of the car. At Unity's default 60 degree field of view
        // it sees 2 * sqrt(3) * tan(30°) = 2 units of height, exactly the 2 x 2 Body quad. That is
        // why Upper lands a quarter of the way up the uv.
        carCam.transform.position = Cloth.transform.position - new Vector3(0, 0, Mathf.Sqrt(3));
        carCam.transform.rotation = Quaternion.Euler(0, 90, 0);
        // Starts off; after LookCar the test finds it on and facing +z.
        carCam.SetActive(false);
        paint = menu.paintCar = Add<PaintCar>("PaintCar");
        paint.PlayerCamera = MainCamera;
        paint.CarCamera = carCam;
        paint.RemainingPaintText = Add<Text>("PaintCount");

        // Placed under the inactive CarPaint object, so it runs only once Paint activates that
        // object.
        painter = paint.texturePainter = Add<TexturePainter>("TexturePainter", menu.CarPaint_Obj.transform);
        painter.brushCursor = Make("Cursor", null, typeof(SpriteRenderer));
        container = painter.brushContainer = Make("Brushes");
        // Kept far below the garage, out of the car camera's view.
        container.transform.position = new Vector3(0, -50, 0);
        painter.sceneCamera = carCam.GetComponent<Camera>();
        painter.canvasCam = Add<Camera>("CanvasCamera");
        painter.canvasCam.orthographic = true;
        painter.canvasCam.orthographicSize = 0.5f;
        (painter.cursorPaint, painter.cursorDecal) = (new Sprite(), new Sprite());
        // 64 x 64, which is why every baked texture below is 64 wide.
        painter.canvasTexture = new RenderTexture(64, 64, 0);
        // The scene's brush and decal fields hold the very prefabs that Resources loads.
        painter.brushEntity = (GameObject)Resources.Load(Entities + "BrushEntity");
        painter.decalEntity = (GameObject)Resources.Load(Entities + "DecalEntity");
        painter.colorPicker = Add<ColorPicker>("ColorPicker");
        // One frame lets every script start; the first test then reads one paint granted.
        Frames();
    }

    void EnterGarageAndLook()
    {
        Build();
        menu.StartButton();
        WalkToCar();
        menu.LookCar();
    }

    static void Touch(Vector2 at)
    {
        // Held for two frames so the press is seen, then released with one frame to finish the
        // stroke.
        Host.Pointer(at);
        Frames(2);
        Host.Pointer(null);
        Frames();
    }

    /// <summary>
    /// The newest stamp is the container's last child.
    /// </summary>
    Transform Stamp() => container.transform.GetChild(container.transform.childCount - 1);

    [Fact]
    public void MenuStartGrantsTheFirstPaintAndStartButtonEnterRateExitJumpAndPhoneWork()
    {
        Build();
        Assert.Equal("1", paint.RemainingPaintText.text);
        Assert.False(phone.gameObject.activeSelf || menu.HumanControllers_Obj.activeSelf);

        menu.StartButton();
        Assert.True(Menu.Player_Obj == Human && Human.CompareTag("Player") && !menu.Menu_Obj.activeSelf);
        Assert.True(phone.gameObject.activeSelf && menu.HumanControllers_Obj.activeSelf);
        phone.OpenClosePhone();
        Assert.True(Phone.isOpenPhone && phone.PhonePanel.activeSelf);
        phone.OpenClosePhone();
        Assert.False(Phone.isOpenPhone || phone.PhonePanel.activeSelf);
        // Left open so that Enter can be seen to close it.
        phone.OpenClosePhone();

        menu.Enter();
        Assert.True(menu.Scenes_Obj.activeSelf && !phone.gameObject.activeSelf && !Phone.isOpenPhone);
        menu.Scenes_Passive();
        menu.Credits_ActivePasive(true);
        Assert.True(menu.Credits_Obj.activeSelf && !menu.Scenes_Obj.activeSelf);
        menu.Rate();
        menu.Exit();
        // Rate and Exit are checked through Host's log of OpenURL and Quit.
        Assert.True(Logged("OpenURL https://example.org/game") && Logged("Quit"));
        menu.HumanJump();
        Frames(2);
        Assert.True(Human.transform.position.y > 0.1f);

        // Spending the paint is saved, so a later run shows 0 and grants no second paint.
        paint.BoyamaHakki("Azalt");
        Relaunch();
        Build();
        Assert.Equal("0", paint.RemainingPaintText.text);
    }

    [Fact]
    public void LockedMapsAreBoughtOnTheFirstClickAndOpenedOnTheNextNightModeOpensOnlyTheCity()
    {
        Build();
        var snowy = menu.SnowyMountain.GetComponent<Button>();
        menu.OpenScene(snowy);
        // SnowyMountains costs more than the 45000 held, so only the note shows.
        Assert.True(note.enabled && note.text == "Money is not enough." && Money == 45000);

        PlayerPrefs.SetInt("Money", 120000);
        // With 120000, the first click buys the map for 100000 and removes its lock without
        // fading; the next click fades to the scene.
        menu.OpenScene(snowy);
        Frames();
        Assert.Equal("$20000", menu.MoneyText.text);
        Assert.False(snowy.transform.childCount > 0 || black.activeSelf || Money != 20000);
        menu.OpenScene(snowy);
        Assert.Equal("SnowyMountains", BlackScreen.SceneName);
        Assert.True(black.activeSelf);

        Relaunch();
        Build();
        Frames();
        // The purchase lasts into the next run: Snowy has no lock, while Desert2 still has one.
        Assert.Equal(0, menu.SnowyMountain.transform.childCount);
        Assert.Equal(1, menu.Desert2.transform.childCount);
        // A map without a lock goes straight to the fade.
        menu.OpenScene(Add<Button>("Forest"));
        Assert.Equal("Forest", BlackScreen.SceneName);

        black.SetActive(false);
        ModeManager.usingMode = "Night";
        // Night mode refuses any map but City, and City fades to "City_Night".
        menu.OpenScene(Add<Button>("Desert"));
        Assert.Equal("Night mode is only active in the city map.", note.text);
        Assert.False(black.activeSelf);
        menu.OpenScene(Add<Button>("City"));
        Assert.Equal("City_Night", BlackScreen.SceneName);
        Assert.True(black.activeSelf);
    }

    [Fact]
    public void FadesLoadAtTwoOrEndAtMinusSixAndSceneChangesSpendAPaintWhileVideosAreOn()
    {
        Build();
        // With videos on, changing scene spends the first-run paint.
        menu.ChangeScenetoGarageMenu();
        Assert.Equal(0, Paints);
        Frames(7, 0.25f);
        // Alpha grows by 0.25 with each quarter-second frame, reaching 1.75 after seven with no
        // load yet. The eighth frame reaches 2 and loads GarageMenu.
        Assert.Equal(1.75f, black.GetComponent<Image>().color.a);
        Assert.False(Logged("LoadScene"));
        Frames(1, 0.25f);
        Assert.Equal("GarageMenu", SceneManager.GetActiveScene().name);

        Relaunch();
        Build();
        var fadeIn = Make("FadeIn", null, typeof(Image), typeof(BlackScreen)).GetComponent<BlackScreen>();
        // A reverse fade runs down and destroys itself on its 30th quarter-second frame.
        fadeIn.reverse = true;
        Frames(29, 0.25f);
        Assert.True(fadeIn != null);
        Frames(1, 0.25f);
        Assert.True(fadeIn == null);

        CharacterMenu.isComeOtherScene = false;
        // With no paint left and videos on, neither scene change goes ahead.
        menu.ChangeScenetoCharacters();
        menu.ChangeScenetoGarageMenu();
        Assert.False(black.activeSelf || CharacterMenu.isComeOtherScene);
        ReklamSikligiAyarlama.VideoOnOff = false;
        // With videos off the change goes ahead without spending a paint, and it flags the arrival
        // for CharacterMenu.
        menu.ChangeScenetoCharacters();
        Assert.True(black.activeSelf && CharacterMenu.isComeOtherScene);
        Assert.Equal("Characters", BlackScreen.SceneName);
        Assert.Equal(0, Paints);

        // LevelLoader loads directly, with no fade.
        Add<LevelLoader>("Loader").LoadLevel("Forest");
        Frames();
        Assert.Equal("Forest", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void AFadeStartedDuringAFadeInKeepsItsOwnTimeAndLoadsAtTwo()
    {
        Build();
        var fadeIn = Make("FadeIn", null, typeof(Image), typeof(BlackScreen)).GetComponent<BlackScreen>();
        fadeIn.reverse = true;
        Frames(24, 0.25f);
        menu.OpenScene(Add<Button>("Forest"));
        // Six frames finish the fade-in, but the new fade has only reached 1.5 and loads nothing.
        // Two more frames bring it to 2 and load Forest.
        Frames(6, 0.25f);
        Assert.True(fadeIn == null);
        Assert.False(Logged("LoadScene"));
        Frames(2, 0.25f);
        Assert.Equal("Forest", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void LookCarShowsTheModelInItsColourBuyCarBuysItWithEnoughMoneyAndCloseCarUndoes()
    {
        Build();
        PlayerPrefs.SetInt("Money", 14999);
        // Relaunch starts the run under test with 14999 already saved.
        Relaunch();
        EnterGarageAndLook();
        buy.TextCarValue();
        Assert.Equal("$14999", buy.moneyText.text);
        Assert.False(Cloth.GetComponent<MeshRenderer>().enabled || Cloth.GetComponent<BoxCollider>().enabled);
        var shown = (Texture2D)Body.GetComponent<MeshRenderer>().material.mainTexture;
        var file = new Texture2D(2, 2);
        // The shown texture must match the saved texture file: both are 1024 wide and share the
        // colour at (700, 300).
        file.LoadImage(File.ReadAllBytes(Path.Combine(DataPath, "Sahin_withDoor_Texture.png")));
        foreach (Texture2D t in new[] { shown, file })
        {
            Assert.Equal(1024, t.width);
            Assert.Equal(new Color32(208, 57, 57, 255), (Color32)t.GetPixel(700, 300));
        }
        Assert.True(PlayerPrefsX.GetBool("Sahin_withDoor_Texture"));
        Assert.True(Controller.BuyCar_Button.activeSelf && Controller.CarValue_Text.activeSelf && Controller.Paint_Button.activeSelf);
        Assert.False(Controller.SelectCar_Button.activeSelf || Human.activeSelf || MainCamera.activeSelf);
        Assert.Equal("$15000", buy.carValueText.text);
        Assert.True(carCam.activeSelf && Model.activeSelf);
        Near(Vector3.forward, carCam.transform.forward);

        // 14999 is one short of the 15000 price.
        buy.Buy();
        Assert.Equal("Money is not enough.", note.text);
        Assert.False(PlayerPrefsX.GetBool("Sahin_withDoor"));
        PlayerPrefs.SetInt("Money", 15000);
        buy.Buy();
        // Paying exactly 15000 leaves 0, flags the car bought and swaps the Buy button for Select.
        menu.BuyCar_activeButtons();
        Assert.True(Money == 0 && buy.moneyText.text == "$0");
        Assert.True(PlayerPrefsX.GetBool("Sahin_withDoor") && Controller.SelectCar_Button.activeSelf);
        Assert.False(Controller.BuyCar_Button.activeSelf || Controller.CarValue_Text.activeSelf);

        // CloseCar brings back the cloth, the human and the main camera, and hides the model and
        // the car camera.
        menu.CloseCar();
        Assert.True(Cloth.GetComponent<MeshRenderer>().enabled && Cloth.GetComponent<BoxCollider>().enabled);
        Assert.True(Human.activeSelf && MainCamera.activeSelf && Controller.LookCar_Button.activeSelf);
        Assert.False(Model.activeSelf || carCam.activeSelf || Controller.SelectCar_Button.activeSelf || Controller.Paint_Button.activeSelf);
    }

    [Fact]
    public void PaintStampsTheTouchedUvInThePickedColourUndoesAStrokeSavesAndALaterLookReloadsIt()
    {
        EnterGarageAndLook();
        menu.Paint();
        // With videos on, Paint spends the paint.
        Assert.Equal(0, Paints);
        Assert.False(Human.activeSelf || menu.HumanControllers_Obj.activeSelf || phone.gameObject.activeSelf);
        Assert.True(menu.CarPaint_Obj.activeSelf && TexturePainter.isPainting && carCam.activeSelf);
        Assert.Same(Body.GetComponent<MeshRenderer>().material, painter.baseMaterial);

        painter.colorPicker.hsv = new Color(0, 0, 1);
        Touch(Upper);
        Assert.Equal(1, container.transform.childCount);
        Assert.Equal("BrushEntity(Clone)", Stamp().name);
        Assert.Equal(new Color(0, 0, 1), Stamp().GetComponent<SpriteRenderer>().color);
        // Upper hits uv (0.5, 0.75). With uv 0.5 at the container's origin, the stamp lands at
        // local (0, 0.25).
        Near(new Vector3(0, 0.25f, 0), Stamp().localPosition);

        // Held for 20 frames and then dragged right, one stroke lays several stamps along the
        // drag.
        Host.Pointer(Upper);
        Frames(20);
        Host.Pointer(UpperRight);
        Frames();
        Assert.True(container.transform.childCount > 4);
        Assert.True(Stamp().localPosition.x > 0.05f);
        // The drag turns the last stamp so its right axis points along -x.
        Near(Vector3.left, Stamp().right);
        Host.Pointer(null);
        Frames();
        // Undo removes the whole drag, leaving only the earlier single tap.
        painter.RemoveLastBrushes();
        Frames();
        Assert.Equal(1, container.transform.childCount);

        // Decal mode swaps the cursor sprite and stamps the decal prefab untinted.
        painter.SetBrushMode(Painter_BrushMode.DECAL);
        Assert.Same(painter.cursorDecal, painter.brushCursor.GetComponent<SpriteRenderer>().sprite);
        Touch(UpperRight);
        Assert.Equal("DecalEntity(Clone)", Stamp().name);
        Assert.Equal(Color.white, Stamp().GetComponent<SpriteRenderer>().color);

        // Cleared first so the save can be seen to set it.
        PlayerPrefsX.SetBool("Sahin_withDoor_Texture", false);
        painter.SaveTexture();
        Frames();
        Assert.Equal(0, container.transform.childCount);
        Assert.True(PlayerPrefsX.GetBool("Sahin_withDoor_Texture"));
        // A green pixel put in by hand is replaced by black from the saved file.
        PaintCar.originalTex.SetPixel(0, 0, new Color(0, 1, 0));
        painter.LoadLastSavedTexture();
        Assert.Equal(Color.black, PaintCar.originalTex.GetPixel(0, 0));
        var baked = painter.baseMaterial.mainTexture;
        // PaintBack frees the baked texture, brings back walking and puts the 64-wide originalTex
        // back on the body.
        menu.PaintBack();
        Frames();
        Assert.True(baked == null);
        Assert.True(Human.activeSelf && menu.HumanControllers_Obj.activeSelf && MainCamera.activeSelf);
        Assert.False(menu.CarPaint_Obj.activeSelf || TexturePainter.isPainting || carCam.activeSelf);
        Assert.Same(PaintCar.originalTex, Body.GetComponent<MeshRenderer>().material.mainTexture);
        Assert.Equal(64, PaintCar.originalTex.width);

        Relaunch();
        EnterGarageAndLook();
        // A later run's look reloads the saved 64-wide texture instead of the 1024-wide file.
        Assert.Equal(64, Body.GetComponent<MeshRenderer>().material.mainTexture.width);
    }

    [Fact]
    public void BrushControlsShapeTheCursorAndStampsUiOrMissedTouchesDoNotPaintAnd750ActionsBake()
    {
        EnterGarageAndLook();
        // With videos off, Paint leaves the paint count at 1.
        ReklamSikligiAyarlama.VideoOnOff = false;
        menu.Paint();
        Assert.Equal(1, Paints);
        var tex = Body.GetComponent<MeshRenderer>().material.mainTexture;
        Host.Pointer(Upper);
        // Held on one spot, stamps pile up to 750 without a bake; the cap of 900 frames ends the
        // loop if they never get there.
        for (int i = 0; i < 900 && painter.brushSayisi < 750; i++) Frames();
        Assert.Equal(750, container.transform.childCount);
        Assert.Same(tex, painter.baseMaterial.mainTexture);
        Host.Pointer(null);
        // Within 11 frames of release, a bake clears the stamps and swaps in a 64-wide texture.
        Frames(11);
        Assert.Equal(0, container.transform.childCount);
        Assert.Equal(64, painter.baseMaterial.mainTexture.width);
        // Baked stamps leave the undo list; the next bake releases the last baked texture, not the car's.
        Assert.Empty(painter.brushList);
        var baked = painter.baseMaterial.mainTexture;
        painter.SaveTexture();
        Frames(6);
        // The bake freed only its own texture; the car's tex remains.
        Assert.True(baked == null && tex != null);
        painter.AllRemoveBrushes();

        var size = Add<Slider>("Size");
        size.maxValue = 3;
        size.value = 2;
        var turn = Add<Slider>("Turn");
        turn.value = 0.5f;
        var flip = Add<Toggle>("Flip");
        flip.isOn = true;
        Sprite brush = new Sprite(), decal = new Sprite();
        // Size 2 scales by 2, turn 0.5 rotates 45 degrees, and both flips are set. The cursor
        // shows the decal sprite that was changed last.
        painter.SetBrushSize(size);
        painter.SetBrushRotation(turn);
        painter.FlipXBrush(flip);
        painter.FlipYBrush(flip);
        painter.ChangeBrush(false, brush);
        painter.ChangeBrush(true, decal);
        var cursor = painter.brushCursor.GetComponent<SpriteRenderer>();
        Assert.True(cursor.flipX && cursor.flipY && cursor.sprite == decal);
        Assert.Equal(2, cursor.transform.localScale.x);
        Near(new Vector3(0, 0, 45), cursor.transform.eulerAngles);

        // In paint mode the stamp uses the brush sprite, with the same scale and turn.
        Touch(Upper);
        Assert.Same(brush, Stamp().GetComponent<SpriteRenderer>().sprite);
        Assert.Equal(2, Stamp().localScale.x);
        Near(new Vector3(0, 0, 45), Stamp().eulerAngles);
        painter.SetBrushMode(Painter_BrushMode.DECAL);
        Touch(Upper);
        var stamp = Stamp().GetComponent<SpriteRenderer>();
        Assert.True(stamp.flipX && stamp.flipY && stamp.sprite == decal);

        // A touch over UI, and one at the screen corner that misses the body, stamp nothing, so
        // two stamps remain.
        Host.PointerOverUI = true;
        Touch(Upper);
        Host.PointerOverUI = false;
        Touch(Vector2.zero);
        Assert.Equal(2, container.transform.childCount);
        painter.AllRemoveBrushes();
        Frames();
        Assert.Equal(0, container.transform.childCount);

        // A stroke held through a bake undoes its stamps since the bake.
        Host.Pointer(Upper);
        // Holding for 790 frames passes the bake at 750, so the bake splits the stroke's stamps.
        Frames(790);
        Host.Pointer(null);
        Frames();
        Assert.True(container.transform.childCount > 0);
        // Undo removes the stamps laid since the bake.
        painter.RemoveLastBrushes();
        Frames();
        Assert.Equal(0, container.transform.childCount);
    }

    /// <summary>
    /// Compares by distance within 0.001 to absorb float error.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 1e-3f, expected + " != " + actual);
}
