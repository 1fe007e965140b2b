using UnityEngine;

/// <summary>
/// The garage as its scene holds it: ground, the main camera, the car spawn's prefab lists, the
/// walking character with HumanController and its buttons, and one car on display: a CarCloth
/// trigger whose inactive child 0 is the openable model with its paintable "Body".
/// </summary>
public class GarageScene : GameTest
{
    protected GameObject MainCamera, Human, CarSpawnObj, Cloth, Model, Body;
    protected HumanController Controller;

    protected void BuildGarage(string model = "Sahin_withDoor")
    {
        var ground = Add<BoxCollider>("Ground");
        ground.center = new Vector3(0, -0.5f, 0);
        ground.size = new Vector3(100, 1, 100);
        MainCamera = Make("Main Camera", null, typeof(Camera));
        MainCamera.tag = "MainCamera";
        MainCamera.transform.position = new Vector3(0, 2, -10);

        CarSpawnObj = Make("CarSpawn");
        var spawn = CarSpawnObj.AddComponent<CarSpawn>();
        spawn.Cars = new[] { Prefab("Aventador_withDoor"), Prefab(model) };
        spawn.Bikes = new[] { Prefab("Bike1"), Prefab("Bike2"), Prefab("Bike3") };
        // In a garage the spawn only lists the cars; it spawns nothing.
        spawn.enabled = false;

        Human = Make("MainMale_Free");
        Human.SetActive(false);
        Human.AddComponent<CharacterController>().center = new Vector3(0, 1, 0);
        Controller = Human.AddComponent<HumanController>();
        Controller.HumanAnimator = Human.AddComponent<Animator>();
        Controller.CarSpawn_Obj = CarSpawnObj;
        Controller.SelectCar_Button = Make("SelectCar");
        Controller.Paint_Button = Make("Paint");
        Controller.SelectBike_Button = Make("SelectBike");
        Controller.LookCar_Button = Make("LookCar");
        Controller.CloseCar_Button = Make("CloseCar");
        Controller.BuyCar_Button = Make("BuyCar");
        Controller.CarValue_Text = Make("CarValue");
        Human.SetActive(true);

        Cloth = Make("CarCloth", null, typeof(MeshRenderer));
        Cloth.tag = "CarCloth";
        Cloth.transform.position = new Vector3(0, 1, 6);
        var trigger = Cloth.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        trigger.size = new Vector3(3, 2, 5);
        Model = Make(model, Cloth.transform);
        Model.SetActive(false);
        Body = Make("Body", Model.transform, typeof(MeshRenderer));
        Body.AddComponent<MeshFilter>().sharedMesh = Quad();
        Body.AddComponent<MeshCollider>();
    }

    protected static GameObject Prefab(string name, params System.Type[] components)
    {
        GameObject prefab = Make(name, null, components);
        Host.MakeAsset(prefab);
        return prefab;
    }

    /// <summary>A 2x2 square facing -z, its uv running 0 to 1 across it.</summary>
    protected static Mesh Quad()
    {
        var mesh = new Mesh
        {
            vertices = new[] { new Vector3(-1, -1, 0), new Vector3(1, -1, 0), new Vector3(1, 1, 0), new Vector3(-1, 1, 0) },
            uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) },
            triangles = new[] { 0, 2, 1, 0, 3, 2 }
        };
        mesh.RecalculateBounds();
        return mesh;
    }

    /// <summary>Walks the character with the joystick until it stands in the display car's trigger.</summary>
    protected void WalkToCar()
    {
        Host.SetAxis("Vertical", 1);
        for (int i = 0; i < 100 && HumanController.LookingCloth != Cloth; i++) Frames();
        Host.SetAxis("Vertical", 0);
        Frames();
    }
}
