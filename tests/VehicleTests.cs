/*
 * Sets up a map in code and plays getting into and out of cars and bikes. It calls the character's
 * enter/exit button and its numbered animation steps in order, then checks position, animator
 * controller and state, IK, and which UI objects are active. The constructor makes the ground and
 * a "MainMale_Free" character whose UI and camera fields point at plain objects, so their active
 * flags show whether it is driving. Vehicle builds a tagged root with a trigger Body carrying
 * DetectBody and a NavMeshObstacle, plus parts at fixed offsets; Car and Bike add the controller
 * and their own goal parts.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityStandardAssets.Characters.ThirdPerson;
using Xunit;

// Getting in and out of vehicles in a map: ground, vehicles with DetectBody on their body trigger, the character.
public class VehicleTests : GameTest
{
    readonly BoxCollider ground;
    readonly AICharacterControl ai;
    readonly Animator animator;

    public VehicleTests()
    {
        // xUnit makes a new instance for each test but static flags survive between tests, so they
        // are reset here.
        BikeAnimation.isRagdoll = Phone.isOpenPhone = false;
        ground = Add<BoxCollider>("Ground");
        (ground.center, ground.size) = (new Vector3(0, -0.5f, 0), new Vector3(100, 1, 100));
        var human = Make("MainMale_Free", null, typeof(AICharacterControl), typeof(ThirdPersonUserControl), typeof(BikeAnimation));
        // Starts off; riding the bike must turn it on.
        human.GetComponent<BikeAnimation>().enabled = false;
        animator = human.GetComponent<Animator>();
        ai = human.GetComponent<AICharacterControl>();
        ai.distanceforTeleport = 1;
        ai.hand = Part("Hand", human.transform, 0, 1, 0);
        (ai.humanControllers, ai.RCCCanvas, ai.MultipurposeCameraRig, ai.EnterExitFree, ai.EnterExitCar) =
            (Make("HumanControllers"), Make("RCCCanvas"), Make("CameraRig"), Make("EnterExitFree"), Make("EnterExitCar"));
        ai.rcc_camera = Add<RCC_Camera>("RCCCamera");
        ai.RCCCamera = ai.rcc_camera.gameObject;
        (ai.rcc_mobilebuttons, ai.options, ai.rcc_dashboardinputs) = (Add<RCC_MobileButtons>("Buttons"), Add<Options>("Options"), Add<RCC_DashboardInputs>("Dashboard"));
    }

    static Transform Part(string name, Transform parent, float x, float y, float z) { Transform t = Make(name, parent).transform; t.localPosition = new Vector3(x, y, z); return t; }

    void At(float x, float z) => ai.transform.position = new Vector3(x, 0, z);

    static GameObject Vehicle(string name, string tag, string suffix, Vector3 at, string parts)
    {
        var root = Make(name);
        root.tag = tag;
        root.transform.position = at;
        var body = Make("Body" + suffix, root.transform, typeof(DetectBody), typeof(NavMeshObstacle)).AddComponent<BoxCollider>();
        (body.isTrigger, body.center, body.size) = (true, Vector3.up, new Vector3(4, 2, 6));
        // Target sits at the body's left edge, where the walk ends; SittingPlace and IKPosition
        // lie further in.
        Part("Target" + suffix, root.transform, -2, 0.05f, 0);
        Part("SittingPlace" + suffix, root.transform, -1.5f, 0.05f, 0);
        Part("IKPosition" + suffix, root.transform, -0.5f, 0.5f, 0);
        foreach (string part in parts.Split()) Part(part, root.transform, 0, 1, 0);
        return root;
    }

    static RCC_CarControllerV3 Car(Vector3 at)
    {
        GameObject car = Vehicle("Car", "PlayerCar", "", at, "RightFootGoal LeftFootGoal RightHandGoal LeftHandGoal LookPos");
        Part("Door", car.transform, -2, 1, 1);
        var control = car.AddComponent<RCC_CarControllerV3>();
        // Control starts off so the tests can see entering turn it on.
        control.canControl = false;
        return control;
    }

    static BikeControl Bike(Vector3 at) =>
        Vehicle("Bike2(Clone)", "PlayerBike", "Bike", at, "Righthandle Lefthandle Rightfoot Leftfoot Hiter").AddComponent<BikeControl>();

    static Transform Of(Component vehicle, string name) => vehicle.transform.Find(name);
    /// <summary>
    /// Driving means the vehicle canvas and camera are on and the walking controls and camera rig
    /// are off.
    /// </summary>
    bool Driving => ai.RCCCanvas.activeSelf && ai.RCCCamera.activeSelf && !ai.humanControllers.activeSelf && !ai.MultipurposeCameraRig.activeSelf;
    /// <summary>
    /// Both enter/exit buttons are checked together.
    /// </summary>
    void Buttons(bool shown) => Assert.Equal((shown, shown), (ai.EnterExitCar.activeSelf, ai.EnterExitFree.activeSelf));
    string Controller => animator.runtimeAnimatorController?.name;
    bool Shows(string state) => animator.GetCurrentAnimatorStateInfo(0).IsName(state);

    /// <summary>
    /// Capped at 200 frames, so a state that never comes fails at the next assertion instead of
    /// hanging.
    /// </summary>
    void WalkUntil(string state) { for (int i = 0; i < 200 && !Shows(state); i++) Frames(); }

    [Fact]
    public void WalksIntoTheCarDrivesAndGetsOutWithTheExitAnimation()
    {
        var car = Car(Vector3.zero);
        // (-2,-3) lies on the corner of the car's trigger.
        At(-2, -3);
        Frames();
        Buttons(true);
        Assert.False(ai.RCCCanvas.activeSelf);

        ai.EnterExitButton();
        WalkUntil("Entering Car");
        Assert.Equal(Of(car, "Target").position, ai.transform.position);
        Assert.True(animator.GetBool("CarEnter") && !ai.GetComponent<CapsuleCollider>().enabled);
        // After 50 frames the door is at about 8.16°, and after 200 it rests at 20°.
        Frames(50);
        Assert.Equal(8.16f, Of(car, "Door").localEulerAngles.y, 1);
        Frames(150);
        Assert.Equal(20f, Of(car, "Door").localEulerAngles.y, 1);

        // Step 1 moves the character to SittingPlace over 30 frames; step 2 closes the door, puts
        // the character at IKPosition and hands control to the car.
        ai.EnterAnimOptions(1);
        Frames(30);
        Assert.Equal(Of(car, "SittingPlace").position, ai.transform.position);
        ai.EnterAnimOptions(2);
        Frames();
        Assert.Equal((0f, Of(car, "IKPosition").position), (Of(car, "Door").localEulerAngles.y, ai.transform.position));
        Assert.True(car.canControl && Driving);
        Assert.Equal(("MainMaleDriver", "Car"), (Controller, ai.rcc_dashboardinputs.currentVehicle));
        Assert.Equal((car.gameObject, car.gameObject), (ai.rcc_camera.playerCar, ai.options.Player));
        // Left hand IK follows the car's LeftHandGoal.
        Assert.Equal(Of(car, "LeftHandGoal").position, animator.GetIKPosition(AvatarIKGoal.LeftHand));

        ai.EnterExitButton();
        // Exiting switches at once to ThirdPersonAnimatorController and the Exit Car state, and
        // drops control.
        Assert.Equal(("ThirdPersonAnimatorController", true, false), (Controller, Shows("Exit Car"), car.canControl || Driving));
        // Steps 3 to 5 bring the character back to Target with its collider on and left hand IK
        // weight 0.
        ai.EnterAnimOptions(3);
        ai.EnterAnimOptions(4);
        Frames();
        ai.EnterAnimOptions(5);
        Frames();
        Assert.Equal(Of(car, "Target").position, ai.transform.position);
        Buttons(true);
        Assert.True(ai.GetComponent<CapsuleCollider>().enabled);
        Assert.Equal(0f, animator.GetIKPositionWeight(AvatarIKGoal.LeftHand));
    }

    [Fact]
    public void ButtonsShowInsideBodiesWhileThePhoneIsClosed()
    {
        Car(Vector3.zero);
        Car(new Vector3(0, 0, 3));
        // Cars at z 0 and 3 cover z -3..6 together: z -6 is outside, 0 is inside the first, 5 is
        // inside the second and 10 is outside.
        At(-2, -6);
        Frames();
        Buttons(false);
        At(-2, 0);
        Frames();
        Buttons(true);
        // With the phone open the buttons hide within 13 frames; after it closes, 13 more frames
        // pass before the character moves.
        Phone.isOpenPhone = true;
        Frames(13);
        Buttons(false);
        Phone.isOpenPhone = false;
        Frames(13);
        At(-2, 5);
        Frames();
        Buttons(true);
        At(-2, 10);
        Frames();
        Buttons(false);
    }

    [Fact]
    public void UnreachableCarTeleportsAndWithoutGroundExitDrops()
    {
        var car = Car(Vector3.zero);
        At(-2, -2);
        Frames();
        // With the ground disabled, entering puts the character straight at IKPosition, driving,
        // within one frame.
        ground.enabled = false;
        ai.EnterExitButton();
        Frames();
        Assert.Equal(Of(car, "IKPosition").position, ai.transform.position);
        Assert.True(car.canControl && Driving);

        // At speed 5 exit is refused and control stays with the car.
        car.speed = 5;
        Frames();
        ai.EnterExitButton();
        Assert.True(car.canControl);
        car.speed = 0;
        Frames();
        // At speed 0 with no ground, exit skips the Exit Car animation: control and driving end
        // and the collider is back on.
        ai.EnterExitButton();
        Frames();
        Assert.False(car.canControl || Driving || Shows("Exit Car") || !ai.GetComponent<CapsuleCollider>().enabled);
        Assert.Equal("ThirdPersonAnimatorController", Controller);
    }

    [Fact]
    public void RidesAndLeavesTheNearestVehicleABike()
    {
        Car(Vector3.zero);
        BikeControl bike = Bike(new Vector3(3, 0, 0));
        // At (1,-2) the character is inside both triggers (car x -2..2, bike x 1..5), and the bike
        // is chosen.
        At(1, -2);
        Frames();
        ai.EnterExitButton();
        WalkUntil("Enter Bike");
        Assert.Equal(Of(bike, "TargetBike").position, ai.transform.position);
        ai.EnterAnimOptionsBike(1);
        Frames(30);
        Assert.Equal(Of(bike, "SittingPlaceBike").position, ai.transform.position);
        ai.EnterAnimOptionsBike(2);
        Frames();
        var rider = ai.GetComponent<BikeAnimation>();
        Assert.True(bike.activeControl && rider.enabled && Driving);
        // Riding the bike uses "MotorbikeController2" and fills the rider's bike, player and IK
        // points from the named parts.
        Assert.Equal(("MotorbikeController2", "Bike"), (Controller, ai.rcc_dashboardinputs.currentVehicle));
        Assert.Equal((bike, bike.transform, ai.transform), (ai.rcc_mobilebuttons.bikeControl, rider.myBike, rider.player));
        Assert.Equal((Of(bike, "Righthandle"), Of(bike, "Hiter")), (rider.IKPoints.rightHand, rider.eventPoint));

        // Exit goes into Exit Bike and drops control at once; steps 3 and 4 return the rider to
        // TargetBike.
        ai.EnterExitButton();
        Assert.False(!Shows("Exit Bike") || bike.activeControl || Driving);
        ai.EnterAnimOptionsBike(3);
        Frames();
        ai.EnterAnimOptionsBike(4);
        Assert.Equal(Of(bike, "TargetBike").position, ai.transform.position);
        Buttons(true);
        // The bike's NavMeshObstacle is on after the rider leaves.
        Assert.True(Of(bike, "BodyBike").GetComponent<NavMeshObstacle>().enabled);
    }

    [Fact]
    public void WithoutGroundABikeExitDropsTheRiderFreeOfTheBike()
    {
        BikeControl bike = Bike(new Vector3(3, 0, 0));
        At(1, -2);
        Frames();
        ai.EnterExitButton();
        WalkUntil("Enter Bike");
        ai.EnterAnimOptionsBike(2);
        ai.transform.parent = bike.transform; // as the bike package holds its rider
        // With no ground, exit turns off the rider's BikeAnimation and BikeEnter and clears the
        // parent set above.
        ground.enabled = false;
        ai.EnterExitButton();
        Assert.False(ai.GetComponent<BikeAnimation>().enabled || animator.GetBool("BikeEnter") || bike.activeControl || Driving);
        Assert.Null(ai.transform.parent);
    }
}
