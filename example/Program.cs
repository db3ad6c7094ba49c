// The start: plays the engine's part for each scene through the stand-in's Engine.Step, and prints
// what the scripts computed.
using System;
using UnityEngine;

/// <summary>
/// Runs the splash, menu and race scenes one after another on the one shared scene list, clearing
/// it between them, and prints what each scene's scripts leave behind.
/// </summary>
public static class Program
{
    public static void Main()
    {
        var logo = SplashScene();
        // SceneTests finds level 1 loaded after 152 steps but not after 151, so this count runs
        // the splash through its level load.
        Engine.Step(152);
        Print("splash: logo scale", logo.ScaleTarget.localScale, "store", PRSettings.Store, "bundle", PRSettings.bundleID,
            "app", PRSettings.appName, "property", PRSettings.propertyID, "version", PRSettings.appVersion, "client", PRSettings.clientID);
        Print("splash: sent", string.Join(" ", WWW.sent), "loaded level", Application.loadedLevel);
        // Engine.Step messages every script still in the scene list, so without this the splash
        // would keep running in the later scenes.
        Engine.Clear();

        var menu = MenuScene();
        // Set before the first Step; SceneTests expects Authenticated to be 1 only when the
        // account is signed in at that point.
        Social.accountSignedIn = true;
        Engine.Step(1);
        // SceneTests expects each board to be shown once, and only when signed in.
        menu.ShowLeaderboard();
        menu.ShowAchievements();
        Print("menu: Authenticated", PlayerPrefs.GetInt("Authenticated"), "leaderboard shown", Social.leaderboardShown, "achievements shown", Social.achievementsShown);
        Engine.Clear();

        var car = RaceScene("Tarmac");
        car.throttle = 1;
        // After one step CarTests traces 9.025 on the left front wheel and 10.45 on the right for
        // a steer of 10.
        car.steer = 10;
        Engine.Step(20);
        Print("race: kmh", car.kmh, "surf_i", car.surf_i, "airborne", car.airborne);
        // Order: front left, front right, rear left, rear right.
        foreach (var w in new[] { car.frontWheels[0], car.frontWheels[1], car.rearWheels[0], car.rearWheels[1] })
        {
            // Before any Step, Find returns null for the collider object and WheelOf throws.
            var c = WheelOf(w);
            Print("race: " + w.name + " motor", c.motorTorque, "brake", c.brakeTorque, "steer", c.steerAngle);
        }
        // GetComponent returns the first AudioSource added to the car object.
        var engine = (AudioSource)car.GetComponent(typeof(AudioSource));
        Print("race: engine pitch", engine.pitch, "volume", engine.volume, "dust", car.pDust.enableEmission, "smoke", car.pSmoke.enableEmission);
        // Transform.Find looks at direct children only, and the shadow is made as a direct child
        // of the car.
        Print("race: shadow", car.transform.Find("shadow").position, "shadow_show", car.shadow_show);
        var sea = GameObject.Find("sea").transform.renderer.material;
        Print("race: sea offsets", sea.mainTextureOffset, sea.GetTextureOffset("_Detail"), "waterfall offset", GameObject.Find("waterfall").transform.renderer.material.mainTextureOffset);
    }

    /// <summary>
    /// Each value prints through its own ToString, so vectors show two decimals.
    /// </summary>
    static void Print(string label, params object[] values) => Console.WriteLine(label + " " + string.Join(" ", values));

    public static splash SplashScene()
    {
        // SceneTests starts from this y of 2 and expects 1.778 at 1920 × 1080.
        var target = new GameObject("logo").transform;
        target.localScale = new Vector3(2, 2, 1);
        var s = (splash)new GameObject("splash").AddComponent(typeof(splash));
        s.ScaleTarget = target;
        // Store 1 picks the second entry of each array below; SceneTests expects PRSettings to end
        // with the store1 bundle, name and property.
        s.Store = 1;
        s.bundleID = new[] { "com.example.race", "com.example.race.store1" };
        s.appName = new[] { "Race", "Race Store1" };
        s.propertyID = new[] { "UA-0000000-1", "UA-0000000-2" };
        return s;
    }

    public static menus MenuScene() => (menus)new GameObject("menu").AddComponent(typeof(menus));

    // A car resting with its wheels on a ground plane of the given material, moving forward at 10 m/s.
    public static Car RaceScene(string groundMaterial)
    {
        var ground = new GameObject("ground");
        // Layer 8 is bit 1 << 8 = 256 in a raycast layer mask; GetGroundHit passes ~0, so the
        // wheels find this plane on any layer.
        ground.layer = 8;
        ((Collider)ground.AddComponent(typeof(Collider))).sharedMaterial = new PhysicMaterial(groundMaterial);
        // Behind and above the car, which starts at the origin facing +z.
        new GameObject("Main_Camera").transform.position = new Vector3(0, 3, -6);

        var control = (GameControl)new GameObject("GameControl").AddComponent(typeof(GameControl));
        control.mytrack = new Track { DustTex = new Texture() };
        control.Surf = new Surface[4];
        // All four Surf entries share these numbers, so the worked values in CarTests hold
        // whichever surface the wheels report.
        for (int i = 0; i < 4; i++)
            control.Surf[i] = new Surface { S = new AudioClip(), G = new AudioClip(), SpeedStart = 10, SpeedEnd = 30, SpeedValue = 0.6f,
                SlipStart = 2, SlipEnd = 10, SlipValue = 0.5f, MultiplyF = 1, MultiplyS = 1, Brake = 0.5f };

        var body = new GameObject("car");
        // CarTests gets the relaxed spring values at this height of 0.42 and stiffer ones at 0.35.
        body.transform.position = new Vector3(0, 0.42f, 0);
        var rigidbody = (Rigidbody)body.AddComponent(typeof(Rigidbody));
        rigidbody.mass = 1000;
        // 10 m/s along +z, the car's forward.
        rigidbody.velocity = new Vector3(0, 0, 10);
        var car = (Car)body.AddComponent(typeof(Car));
        car.PlayerCar = true;
        car.GCtrl = control;
        // Front wheels 1.3 m ahead, rear 1.3 m behind, each 0.8 m to a side; x +0.8 is the right.
        car.frontWheels = new[] { Wheel(body.transform, "wheelFL", -0.8f, 1.3f), Wheel(body.transform, "wheelFR", 0.8f, 1.3f) };
        car.rearWheels = new[] { Wheel(body.transform, "wheelRL", -0.8f, -1.3f), Wheel(body.transform, "wheelRR", 0.8f, -1.3f) };
        foreach (var name in new[] { "dust", "smoke" })
        {
            var particles = Child(body.transform, name, Vector3.zero).gameObject;
            particles.AddComponent(typeof(ParticleSystem));
            particles.AddComponent(typeof(Renderer));
        }
        // 2 m behind the car's origin; CarTests checks this MeshRenderer's enabled flag.
        car.brakelight = Child(body.transform, "brakelight", new Vector3(0, 0.3f, -2));
        car.brakelight.gameObject.AddComponent(typeof(MeshRenderer));
        // Starts 0.4 below the car; SceneTests expects it moved onto the ground under the car.
        var shadow = Child(body.transform, "shadow", new Vector3(0, -0.4f, 0)).gameObject;
        shadow.AddComponent(typeof(MeshRenderer));
        shadow.AddComponent(typeof(CarShadow));

        var sea = new GameObject("sea");
        sea.AddComponent(typeof(Renderer));
        var scroller = (SeaScroller)sea.AddComponent(typeof(SeaScroller));
        // One speed for each texture offset: SceneTests reads both the main offset and the _Detail
        // offset.
        scroller.scrollSpeed1 = 1.5f;
        scroller.scrollSpeed2 = 2;
        var fall = new GameObject("waterfall");
        fall.AddComponent(typeof(Renderer));
        ((waterfall)fall.AddComponent(typeof(waterfall))).scrollSpeed = 3;
        return car;
    }

    // The collider that Car.SetupWheel makes for a wheel, once the scene has started.
    public static WheelCollider WheelOf(Transform wheel) =>
        (WheelCollider)GameObject.Find(wheel.name + " Collider").GetComponent(typeof(WheelCollider));

    /// <summary>
    /// Builds pivot, wheel under it and tire under that, and returns the wheel, not the pivot,
    /// which holds the wheel's place on the car.
    /// </summary>
    static Transform Wheel(Transform car, string name, float x, float z)
    {
        var wheel = Child(Child(car, name + " pivot", new Vector3(x, 0, z)), name, Vector3.zero);
        Child(wheel, "tire", Vector3.zero);
        return wheel;
    }

    /// <summary>
    /// The parent is set before localPosition, so the offset counts from the parent rather than
    /// being overwritten by the parent setter's kept world position.
    /// </summary>
    static Transform Child(Transform parent, string name, Vector3 localPosition)
    {
        var t = new GameObject(name).transform;
        t.parent = parent;
        t.localPosition = localPosition;
        return t;
    }
}
