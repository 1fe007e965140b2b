/*
 * Drives small scene components frame by frame and checks exact results. It covers Bezier curve
 * and spline points and velocities, walkers in each mode, a bird's animator states, a decorator
 * spreading prefabs, a car body's merged mesh, fades, rotations, flare brightness, a frame
 * counter, a colour setter, a single music object, GUI buttons, float animations, frustum gizmo
 * lines, a deep child search and a body trigger count. Path, Place and Walker build the shared
 * fixtures. Frames(n, dt) advances n frames of dt seconds, so each expected value follows from
 * elapsed time.
 */
using System;
using System.Linq;
using FastShadowProjector;
using FSP_Samples;
using uCPf;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Splines and birds, the car body merge, effects, shadow samples and helpers.
public class SplinesEffectsAndHelpersTests : GarageScene
{
    static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);

    /// <summary>
    /// Seven points make two cubic segments, points 0..3 and 3..6, and with the object at z 1 every
    /// point gets z 1.
    /// </summary>
    static BezierSpline Path(bool loop = false)
    {
        var s = Add<BezierSpline>("Path");
        s.transform.position = V(0, 0, 1);
        s.points = new[] { V(0, 0, 0), V(0, 1, 0), V(1, 1, 0), V(1, 0, 0), V(1, -1, 0), V(2, -1, 0), V(2, 0, 0) };
        s.Loop = loop;
        return s;
    }

    /// <summary>
    /// Sets world position and rotation in one step and returns the component for chaining.
    /// </summary>
    static T Place<T>(T c, Vector3 position, Vector3 euler) where T : Component
    {
        (c.transform.position, c.transform.eulerAngles) = (position, euler);
        return c;
    }

    static SplineWalker Walker(GameObject go, BezierSpline path, SplineWalkerMode mode)
    {
        var w = go.AddComponent<SplineWalker>();
        (w.spline, w.duration, w.mode) = (path, 1, mode);
        return w;
    }

    [Fact]
    public void BirdFliesGlidesTakesOffIdlesAndFliesAgain()
    {
        GameObject bird = Make("Bird");
        // The object stays inactive while components are added and configured, so their Awake and
        // OnEnable see the fields already set once it is activated.
        bird.SetActive(false);
        Transform t = Place(bird.transform, V(5, 5, 5), V(0, 30, 0));
        SplineWalker w = Walker(bird, Path(), SplineWalkerMode.Loop);
        w.isStop = w.lookForward = true;
        var anim = bird.AddComponent<Animator>();
        var b = bird.AddComponent<BirdsAnims>();
        (b.splineWalker, b.againFlyingTime) = (w, 0.5f);
        bird.SetActive(true);
        string State(float dt)
        {
            Frames(1, dt);
            return anim.GetBool("Idle") ? "Idle" : string.Join(",", new[] { "Fly", "Glide", "TakeOff" }.Where(anim.GetBool));
        }
        // The cumulative times are 0.5, 0.93, 0.98, 1.02, 1.32 and 1.62 seconds, giving flying,
        // gliding, taking off, idling twice, then flying again.
        Assert.Equal(new[] { "Fly", "Glide", "TakeOff", "Idle", "Idle", "Fly" }, new[] { 0.5f, 0.43f, 0.05f, 0.04f, 0.3f, 0.3f }.Select(State));
        Assert.Equal(0.75f, anim.speed);
        // At the end the bird's position and rotation equal those it was placed with.
        Assert.Equal((V(5, 5, 5), Quaternion.Euler(0, 30, 0)), (t.position, t.rotation));
    }

    [Fact]
    public void CurveSplineAndWalkers()
    {
        var curve = Add<BezierCurve>("Curve");
        curve.Reset();
        // Reset lays the four points along x at 1, 2, 3 and 4.
        Assert.Equal(new[] { V(1, 0, 0), V(2, 0, 0), V(3, 0, 0), V(4, 0, 0) }, curve.points);
        BezierSpline path = Path();
        curve.points = path.points.Take(4).ToArray();
        Place(curve, V(1, 2, 3), V(0, 90, 0)).transform.localScale = V(2, 2, 2);
        // The local point at 0.5 is 0.125·P0+0.375·P1+0.375·P2+0.125·P3 = (0.5,0.75,0). Scaled by
        // 2 it is (1,1.5,0), turned 90° about y it is (0,1.5,-1), and moved by (1,2,3) it is
        // (1,3.5,2).
        Assert.Equal(V(1, 3.5f, 2), curve.GetPoint(0.5f));
        // The local velocity at 0.5 is 3·(0.25·(0,1,0)+0.5·(1,0,0)+0.25·(0,-1,0)) = (1.5,0,0);
        // scale and rotation without translation give (0,0,-3).
        Assert.Equal(V(0, 0, -3), curve.GetVelocity(0.5f));
        // On the spline, t 0.25 is the middle of the first segment and 0.75 the middle of the
        // second; a t past 1 clamps to the last point.
        Assert.Equal(new[] { V(0, 0, 1), V(0.5f, 0.75f, 1), V(1.5f, -0.75f, 1), V(2, 0, 1), V(2, 0, 1) },
            new[] { 0, 0.25f, 0.75f, 1, 1.5f }.Select(path.GetPoint));

        // Makes one walker per mode, in enum order.
        var w = Enum.GetValues<SplineWalkerMode>().Select(m => Walker(Make("W"), path, m)).ToArray();
        w[2].lookForward = true;
        // After 1.25 s the first mode stops at 1, the second wraps to 0.25 and the third bounces
        // back to 0.75.
        Frames(5, 0.25f); Assert.Equal(new[] { 1, 0.25f, 0.75f }, w.Select(x => x.progress));
        // After 2.25 s the third has run back to 0 at 2.0 s and turned forward to 0.25, which the
        // next frame takes to 0.5.
        Frames(4, 0.25f); Assert.Equal(new[] { 1, 0.25f, 0.25f }, w.Select(x => x.progress));
        Assert.True(w[1].enabled);
        Assert.Equal(V(0.5f, 0.75f, 1), w[2].transform.position);
        // At 0.25, the middle of the first segment, the path runs along +x, so the lookForward
        // walker faces right.
        Assert.Equal(Vector3.right, w[2].transform.forward);
        Frames(1, 0.25f); Assert.Equal(0.5f, w[2].progress);
    }

    [Fact]
    public void DecoratorSpreadsItemsOpenAndLooped()
    {
        var items = new[] { "A", "B", "C" }.Select(n => Prefab(n).transform).ToArray();
        Transform Decorate(BezierSpline path, int frequency, params Transform[] these)
        {
            GameObject go = Make("Decorator");
            go.SetActive(false);
            var d = go.AddComponent<SplineDecorator>();
            (d.spline, d.frequency, d.items, d.lookForward) = (path, frequency, these, true);
            go.SetActive(true);
            return go.transform;
        }
        BezierSpline open = Path(), looped = Path(true);
        Transform a = Decorate(open, 2, items), b = Decorate(looped, 2, items), c = Decorate(open, 1, items[1]);
        var six = Enumerable.Range(0, 6);
        // Frequency 2 with three items gives six clones cycling A, B, C. An open path spreads them
        // at i/5, so both ends get one; a looped path spreads them at i/6, since its end is its
        // start. lookForward turns each clone along the direction.
        Assert.Equal(six.Select(i => ("ABC"[i % 3] + "(Clone)", open.GetPoint(i / 5f), open.GetDirection(i / 5f), looped.GetPoint(i / 6f))),
            six.Select(i => (a.GetChild(i).name, a.GetChild(i).position, a.GetChild(i).forward, b.GetChild(i).position)));
        // One item at frequency 1 gives one clone at the path start.
        Assert.Equal(open.GetPoint(0), c.GetChild(0).position);
    }

    [Fact]
    public void CarBodyMergesActiveChildMeshes()
    {
        Transform root = Make("Car").transform;
        // The root's scale of 2 and the body's placement at x 2, turned 90°, show how the merge
        // handles parent scale.
        root.localScale = V(2, 2, 2);
        Transform body = Place(Make("Body", root).transform, V(2, 0, 0), V(0, 90, 0));
        // The body stays inactive until CarBodyCombine is added, so the merge starts with the
        // children in place.
        body.gameObject.SetActive(false);
        MeshFilter door = Add<MeshFilter>("Door", body), hood = Add<MeshFilter>("Hood", body);
        door.transform.localPosition = V(0, 0, 3);
        door.sharedMesh = hood.sharedMesh = Quad();
        // The hood is inactive, so only the door's mesh is merged.
        hood.gameObject.SetActive(false);
        Add<ReflectionProbe>("Reflection Probe", body);
        body.gameObject.AddComponent<CarBodyCombine>();
        body.gameObject.SetActive(true);
        Frames();
        Mesh mesh = body.GetComponent<MeshFilter>().sharedMesh;
        // Door vertices are offset by its local (0,0,3) and doubled by the root scale, so the
        // merged mesh holds world-scale sizes.
        Assert.Equal(Quad().vertices.Select(v => (v + V(0, 0, 3)) * 2), mesh.vertices);
        Assert.Equal("Reflection Probe", body.Cast<Transform>().Single().name);
        // The body keeps its position and rotation, and its local scale of 0.5 cancels the root's
        // 2, so the doubled vertices are not scaled again.
        Assert.Equal((V(2, 0, 0), Quaternion.Euler(0, 90, 0), V(0.5f, 0.5f, 0.5f)), (body.position, body.rotation, body.localScale));
        // The same merged mesh is also set on a MeshCollider.
        Assert.Same(mesh, body.GetComponent<MeshCollider>().sharedMesh);
    }

    [Fact]
    public void BackgroundFadesAColourToARandomOneThenAnother()
    {
        // A fixed seed makes the random target colours repeat on every run.
        UnityEngine.Random.InitState(7);
        // g is the component's own array, so later reads see it change.
        Color[] g = Add<BackGroundEffect>("Background").GetComponent<GradationUI>().colors;
        // After 2.625 s three colours are still white and one is mid-fade.
        Frames(21, 0.125f); Assert.Equal(3, g.Count(c => c == Color.white));
        int v = Array.FindIndex(g, c => c != Color.white);
        Color half = g[v];
        // 2.5 s later, the earlier value lies halfway from white to that colour's current value.
        Frames(20, 0.125f); Assert.Equal(Color.Lerp(Color.white, g[v], 0.5f).ToString(), half.ToString());
        Color[] arrived = (Color[])g.Clone();
        // Three more frames start a fade to yet another colour.
        Frames(3, 0.125f); Assert.NotEqual(arrived, g);
    }

    [Fact]
    public void RotatersFlaresAndFps()
    {
        Quaternion tilt = Quaternion.Euler(90, 0, 0);
        var icon = Add<IconRotater>("Icon");
        var world = Add<RotateGameObject>("World");
        var local = Add<RotateGameObject>("Local");
        (icon.transform.rotation, world.transform.rotation, world.rot_speed_y) = (tilt, tilt, 40);
        (local.local, local.rot_speed_x) = (true, 45);
        var lens = Add<_LensCamera>("Camera");
        lens.transform.position = V(0, 3, 0);
        lens.lf = new[] { Add<LensFlare>("Sun"), Add<LensFlare>("Lamp") };
        (lens.lf[0].transform.position, lens.lf[1].transform.position) = (V(0, 4, 0), V(1, 0, 0));
        var text = Add<Text>("FPS");
        Add<FPS>("Counter");
        Frames(); Assert.Equal(500, float.Parse(text.text), 2);
        Frames(99); Assert.Equal(50, float.Parse(text.text), 1);
        // Brightness is 2 over the distance to the camera at (0,3,0): the sun is 1 away, giving 2,
        // and the lamp is √(1+9)=√10 away, giving 2/√10.
        Assert.Equal(new[] { 2, 2 / Mathf.Sqrt(10) }, lens.lf.Select(f => f.brightness));
        // The icon turns 20° about forward, and the world-space rotater turns 80° about world up,
        // applied before the tilt.
        Assert.Equal(new[] { Quaternion.AngleAxis(20, Vector3.forward) * tilt, Quaternion.AngleAxis(80, Vector3.up) * tilt, Quaternion.Euler(0, 90, 0) },
            new MonoBehaviour[] { icon, world, local }.Select(c => c.transform.rotation));
    }

    [Fact]
    public void RenderColorSharedOrOwnMaterial()
    {
        MeshRenderer a = Add<MeshRenderer>("A"), b = Add<MeshRenderer>("B");
        // Both renderers share one material, so a colour written to the shared material shows on
        // B.
        a.sharedMaterial = b.sharedMaterial = new Material((Shader)null);
        var rc = a.gameObject.AddComponent<RenderColor>();
        Assert.Equal(Color.white, rc.color);
        // Black goes into the shared material and reaches B; after the switch to an own material,
        // white no longer reaches B.
        rc.color = Color.black;
        rc.useSharedMaterial = false;
        rc.color = Color.white;
        Assert.Equal(new[] { Color.white, Color.black }, new[] { rc.color, b.sharedMaterial.color });
        // A renderer with no material still keeps the colour it is set to, and an object with no
        // renderer takes a colour without throwing.
        var bare = Add<MeshRenderer>("C").gameObject.AddComponent<RenderColor>();
        bare.color = Color.black;
        Assert.Equal(Color.black, bare.color);
        Add<RenderColor>("NoRenderer").color = Color.black;
    }

    [Fact]
    public void OneMusicAcrossScenesAndSoundPlays()
    {
        GameObject first = Add<MainMusic>("Music").gameObject;
        MainMusic copy = null;
        // A second MainMusic is created as GarageMenu loads.
        Host.SceneLoaded = s => copy = Add<MainMusic>("Music");
        SceneManager.LoadScene("GarageMenu");
        // The first object survives the scene load, while the copy's C# reference is still set but
        // compares equal to null because Unity has destroyed it.
        Frames(2); Assert.True(first && copy is MainMusic && copy == null);
        var horn = Add<ShortSoundPlay>("Horn");
        var audio = horn.gameObject.AddComponent<AudioSource>();
        // Invoke with a delay of 0 runs Play, so one frame later the source is playing.
        horn.Invoke("Play", 0);
        Frames(); Assert.True(audio.isPlaying);
    }

    [Fact]
    public void ShadowToggleAndRollButtons()
    {
        Add<ShadowSwitch>("Switch");
        Add<RollingCubes>("Roll");
        var cubes = new[] { Add<Rigidbody>("Cube"), Add<Rigidbody>("Cube") };
        foreach (var c in cubes) c.gameObject.AddComponent<CubeMove>();
        cubes[1].transform.position = Vector3.up;
        Frames(10);
        bool on = GlobalProjectorManager.Get().ShadowsOn;
        // On an 800×600 screen, a click at x 1180 leaves ShadowsOn unchanged and a click at x 700
        // flips it.
        Host.ScreenSize(800, 600);
        Assert.Equal(new[] { on, !on }, new[] { 1180, 700 }.Select(x =>
        {
            Host.ClickGUI(new Vector2(x, 60));
            Frames();
            return GlobalProjectorManager.Get().ShadowsOn;
        }).ToArray());
        cubes[1].gameObject.SetActive(false);
        // The roll button at (20,20) is clicked while the second cube is inactive.
        Host.ClickGUI(new Vector2(20, 20));
        Frames();
        Assert.Equal((Vector3.zero, V(12, 0, 0), V(1.44f, 1, 0)), (cubes[0].transform.position, cubes[0].velocity, cubes[1].transform.position));
    }

    [Fact]
    public void FloatMoveScaleSpin()
    {
        var f = Add<FloatAnimation>("Float");
        f._xFloatDist = 2;
        var move = Add<MovementAnimation>("Move");
        (move.transform.position, move._movementLength) = (Vector3.one, 3);
        Transform scale = Add<ScaleAnimation>("Scale").transform;
        var spin = Add<SpinAnimation>("Spin");
        (spin.AnimationSpeed, spin.transform.rotation) = (90, Quaternion.Euler(30, 0, 0));
        Vector3 Flat() => Vector3.Scale(f.transform.position, V(1, 0, 1));
        Frames(1, 0.1f);
        Vector3 h = Flat();
        // After 1 s the position projected on the ground lies 2 from the origin, matching
        // _xFloatDist.
        Frames(9, 0.1f); Assert.Equal(2, h.magnitude, 4);
        // Between 0.1 s and 1 s the horizontal offset turned 90° about up.
        Assert.Equal(Quaternion.AngleAxis(90, Vector3.up) * h, Flat());
        // At 1 s, z is the start plus _movementLength·sin(time), which is 1 + 3·sin 1.
        Assert.Equal(V(1, 1, 1 + 3 * Mathf.Sin(1)), move.transform.position);
        Assert.Equal(Quaternion.Euler(0, 90, 0), spin.transform.rotation);
        // 50 frames of 0.1 s sample the scale over 5 s, and y stays between about 0.24 and 0.66.
        var seen = Enumerable.Range(0, 50).Select(i => { Frames(1, 0.1f); return scale.localScale.y; }).ToArray();
        Assert.InRange(seen.Min(), 0.23f, 0.25f);
        Assert.InRange(seen.Max(), 0.65f, 0.67f);
    }

    [Fact]
    public void FrustumDrawsTwelveEdges()
    {
        Camera cam = Place(Add<Camera>("Camera"), V(1, 2, 3), V(0, 90, 0));
        (cam.fieldOfView, cam.nearClipPlane, cam.farClipPlane) = (90, 1, 10);
        FSPDebugUtils.DrawCameraFrustumPlanes(cam);
        // With a field of view of 90, the half height at depth d is d and the half width is
        // d·aspect. i from 0 to 3 walks the corners (-,+), (+,+), (+,-), (-,-) in camera space,
        // which are then moved to world space.
        Vector3 C(int i, float d) => cam.transform.TransformPoint(V((i % 3 == 0 ? -d : d) * cam.aspect, i < 2 ? d : -d, d));
        string Line(Vector3 a, Vector3 b) => "Gizmos.DrawLine " + a + " " + b;
        var four = Enumerable.Range(0, 4);
        // Twelve edges: four around the near plane at depth 1, four around the far plane at 10,
        // then four joining matching corners.
        var expected = new[] { 1, 10 }.SelectMany(d => four.Select(i => Line(C(i, d), C((i + 1) % 4, d))))
            .Concat(four.Select(i => Line(C(i, 1), C(i, 10))));
        // Only the gizmo lines from the log are compared, in order.
        Assert.Equal(expected, Host.Log.Where(l => l.StartsWith("Gizmos")));
    }

    [Fact]
    public void FindDeepChildDirectFirstThenDepthFirst()
    {
        // There is an X deep under A/A1 and another under B; depth-first search returns the one
        // under A, the earlier child.
        Transform root = Make("Root").transform, deep = Make("X", Make("A1", Make("A", root).transform).transform).transform;
        Make("X", Make("B", root).transform);
        Assert.Same(deep, root.FindDeepChild("X"));
        // Once a direct child named X exists, it wins over the deeper ones.
        Transform direct = Make("X", root).transform;
        Assert.Same(direct, root.FindDeepChild("X"));
        Assert.Null(root.FindDeepChild("Y"));
    }

    [Fact]
    public void DetectBodyPartsAndCount()
    {
        // countDetect is static, so it is reset before the test runs.
        DetectBody.countDetect = 0;
        Transform car = Make("Car").transform;
        (car.tag, car.position) = ("PlayerCar", V(10, 0, 0));
        foreach (string part in new[] { "Door", "Wheel", "SittingPlace" }) Make(part, car);
        var sensor = Add<BoxCollider>("Sensor", car);
        sensor.isTrigger = true;
        var detect = sensor.gameObject.AddComponent<DetectBody>();
        Make("Body", sensor.transform);
        Transform human = Add<CharacterController>("MainMale_Free").transform, dog = Add<CharacterController>("Dog").transform;
        // childs holds the car and the parts Door, SittingPlace and the sensor's Body, but not
        // Wheel or the sensor itself.
        Frames(); Assert.Equal(new[] { "Car", "Door", "SittingPlace", "Body" }, detect.childs.Select(t => t.name));
        human.position = dog.position = car.position;
        // Both characters are inside the trigger but only one is counted, and when that one leaves
        // the count returns to 0.
        Frames(); Assert.Equal(1, DetectBody.countDetect);
        human.position = Vector3.zero;
        Frames(); Assert.Equal(0, DetectBody.countDetect);
    }
}
