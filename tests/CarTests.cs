/*
 * xUnit tests that build the race scene through Program.RaceScene, set the car's inputs or pose,
 * step the engine loop and check what the car scripts leave in the wheel colliders, audio sources,
 * particles, brakelight and transform. Race clears the shared static scene first, and the assembly
 * attribute turns off parallel runs because every test reads and writes that one list. Wheels
 * returns colliders front left, front right, rear left, rear right, and works only after a Step
 * has let the car build them. Source reads the car's private AudioSource fields by reflection.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CarTests
{
    /// <summary>
    /// Clearing first keeps objects from an earlier test out of this test's raycasts and messages.
    /// </summary>
    internal static Car Race(string ground = "Tarmac")
    {
        Engine.Clear();
        return Program.RaceScene(ground);
    }

    // Front left, front right, rear left, rear right.
    static WheelCollider[] Wheels(Car car) => car.frontWheels.Concat(car.rearWheels).Select(Program.WheelOf).ToArray();

    /// <summary>
    /// A wrong field name gives null from GetField, and GetValue on it throws a
    /// NullReferenceException.
    /// </summary>
    static AudioSource Source(Car car, string field) =>
        (AudioSource)typeof(Car).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(car);

    /// <summary>
    /// The collider is an unbounded plane; rotation (90, 0, 0) turns its up to +z, so the walls in
    /// these tests are the plane z = -3, behind the car and between it and the camera at z -6.
    /// </summary>
    internal static GameObject Plane(string name, int layer, Vector3 position, Vector3 euler)
    {
        var plane = new GameObject(name);
        plane.layer = layer;
        plane.transform.position = position;
        plane.transform.rotation = Quaternion.Euler(euler);
        ((Collider)plane.AddComponent(typeof(Collider))).sharedMaterial = new PhysicMaterial(name);
        return plane;
    }

    /// <summary>
    /// drivetype 0 drives the rear pair, 1 the front pair, 2 all four; steer 10 gives an expected
    /// 9.025 on the left front and 10.45 on the right, steer -10 gives -10.45 left and -9.025
    /// right.
    /// </summary>
    [Theory]
    [InlineData(0, 10f, new[] { false, false, true, true })]
    [InlineData(1, -10f, new[] { true, true, false, false })]
    [InlineData(2, 10f, new[] { true, true, true, true })]
    public void ThrottleDrivesTheDriveWheelsAndSteeringFavoursTheInnerWheel(int drivetype, float steer, bool[] driven)
    {
        var car = Race();
        car.Drivetype = drivetype;
        car.throttle = 1;
        car.steer = steer;
        car.rigidbody.velocity = new Vector3(0, 0, 15);
        Engine.Step(1);
        // TopSpeed 20, Acceleration 400 at 15 m/s gives 300, times the throttle eased 20% toward 1;
        // the steer is eased 95% toward its input.
        var wheels = Wheels(car);
        for (int i = 0; i < 4; i++)
            Assert.Equal(driven[i] ? 0.2f * 300 : 0, wheels[i].motorTorque, 1);
        Assert.Equal(0.95f * steer * (steer > 0 ? 0.95f : 1.1f), wheels[0].steerAngle, 3);
        Assert.Equal(0.95f * steer * (steer > 0 ? 1.1f : 0.95f), wheels[1].steerAngle, 3);
        Assert.Equal(0, wheels[2].steerAngle);
    }

    /// <summary>
    /// The x velocity is sideways slide: with the car facing +z, GetGroundHit makes it each wheel's
    /// sidewaysSlip. Dirt with no slide shows dust; Tarmac shows smoke at 10 m/s of slide but not
    /// at 5.
    /// </summary>
    [Theory]
    [InlineData("Dirt", 0, 2, true, false)]
    [InlineData("Tarmac", 10, 1, false, true)]
    [InlineData("Tarmac", 5, 1, false, false)]
    public void GroundMaterialPicksTheSurfaceAndItsParticles(string ground, float slide, int surface, bool dust, bool smoke)
    {
        var car = Race(ground);
        car.rigidbody.velocity = new Vector3(slide, 0, 10);
        Engine.Step(1);
        Assert.Equal(surface, car.surf_i);
        Assert.Equal(dust, car.pDust.enableEmission);
        Assert.Equal(smoke, car.pSmoke.enableEmission);
    }

    [Fact]
    public void WheelsOnTwoMaterialsKeepTheSurfaceBefore()
    {
        var car = Race();
        Engine.Step(1);
        // The ground turns to dirt, but a tilted tarmac plane lies above it under the right wheels.
        ((Collider)GameObject.Find("ground").GetComponent(typeof(Collider))).sharedMaterial.name = "Dirt";
        // The plane y = tan 5° · x lies about 0.07 above the ground under the right wheels at x
        // 0.8 and 0.07 below it under the left, so the nearest hits give the left wheels Dirt and
        // the right Tarmac.
        Plane("Tarmac", 0, Vector3.zero, new Vector3(0, 0, 5));
        Engine.Step(1);
        // Wheels that disagree are expected to leave surf_i at 1, the Tarmac value from the first
        // Step.
        Assert.Equal(1, car.surf_i);
    }

    [Fact]
    public void CarWithNoGroundIsAirborneWithNoGrip()
    {
        var car = Race();
        // At 5 m up the test expects no wheel ray to reach the ground plane, so every GetGroundHit
        // misses.
        car.transform.position = new Vector3(0, 5, 0);
        Engine.Step(1);
        Assert.True(car.airborne);
        Assert.All(Wheels(car), w => Assert.Equal(0, w.sidewaysFriction.stiffness + w.forwardFriction.stiffness));
    }

    [Fact]
    public void SidewaysGripFallsWithSpeed()
    {
        var car = Race();
        car.suspensionSpringRear = car.suspensionSpringFront; // every wheel takes the same load
        car.rigidbody.velocity = new Vector3(0, 0, 20);
        Engine.Step(1);
        // SpeedStart 10, SpeedEnd 30, SpeedValue 0.6 at 20 m/s gives 0.8; no slip, so no slip term.
        Assert.All(Wheels(car), w => Assert.Equal(0.8f, w.sidewaysFriction.stiffness, 3));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void HandbrakeBrakesAndLightsTheBrakelightOnlyWhileTheShadowShows(bool wall)
    {
        var car = Race();
        // SceneTests shows a layer 9 wall at this place turning shadow_show false.
        if (wall) Plane("wall", 9, new Vector3(0, 1, -3), new Vector3(90, 0, 0));
        Engine.Step(1);
        car.handbrake = true;
        // Two steps after the handbrake is set, every wheel is expected at BrakeTorque + 10.
        Engine.Step(2);
        Assert.All(Wheels(car), w => Assert.Equal(car.BrakeTorque + 10, w.brakeTorque));
        Assert.Equal(!wall, ((MeshRenderer)car.brakelight.GetComponent(typeof(MeshRenderer))).enabled);
    }

    [Fact]
    public void HandbrakeReversesOnceNearlyStopped()
    {
        var car = Race();
        car.handbrake = true;
        // Zero speed with stop false: the expected rear torque is half of -400, so -200 per rear
        // wheel, with 10 of brake on each wheel.
        car.stop = false;
        car.rigidbody.velocity = Vector3.zero;
        Engine.Step(1);
        // Acceleration 400 at a standstill; half of it backwards on the rear drive wheels.
        Assert.Equal(new[] { 0f, 0f, -200f, -200f }, Wheels(car).Select(w => w.motorTorque));
        Assert.All(Wheels(car), w => Assert.Equal(10, w.brakeTorque));
    }

    [Fact]
    public void EngineSoundFollowsWheelSpeedPausesAndCrashes()
    {
        var car = Race();
        // volume_sfx 0.5 sets the expected volumes: LAudio 0.5 at a standstill, HAudio 0.5 at
        // speed.
        car.GCtrl.volume_sfx = 0.5f;
        car.rigidbody.velocity = Vector3.zero;
        Engine.Step(1);
        // At a standstill the expected HAudio pitch is 0.7 × 0.3 = 0.21.
        Assert.Equal(0.7f * 0.3f, Source(car, "HAudio").pitch, 3);
        Assert.Equal(0.5f, Source(car, "LAudio").volume, 3);
        for (int i = 0; i < 40; i++)
        {
            // Set on every step because Rigidbody.AddForce changes the velocity at once and would
            // move it off 10 m/s.
            car.rigidbody.velocity = new Vector3(0, 0, 10);
            Engine.Step(1);
        }
        // 10 m/s on 0.4 m wheels is 238.7 rpm, folded once by 0.6; full torque adds 0.2.
        Assert.Equal(0.7f * (238.73f * 0.6f / 100 + 0.2f), Source(car, "HAudio").pitch, 2);
        Assert.Equal(0.5f, Source(car, "HAudio").volume, 3);
        Assert.Equal(0, Source(car, "LAudio").volume, 3);

        var sources = new[] { "HAudio", "LAudio", "SAudio", "GAudio" }.Select(f => Source(car, f)).ToArray();
        // Pausing is expected to stop all four sources, and returning to the default race state to
        // play them again.
        car.GCtrl.GameState = GameControl.GameStates.pause;
        Engine.Step(1);
        Assert.All(sources, s => Assert.False(s.isPlaying));
        car.GCtrl.GameState = default;
        Engine.Step(1);
        Assert.All(sources, s => Assert.True(s.isPlaying));

        var crash = Source(car, "CAudio");
        var contact = new[] { new ContactPoint { normal = new Vector3(0, 0, -1) } };
        // A relative speed of 0.4 plays no crash sound; 4 plays it at 4 × 0.2 × volume_sfx 0.5 =
        // 0.4.
        car.gameObject.SendMessage("OnCollisionEnter", new Collision { contacts = contact, relativeVelocity = new Vector3(0, 0, -0.4f) });
        Assert.False(crash.isPlaying);
        car.gameObject.SendMessage("OnCollisionEnter", new Collision { contacts = contact, relativeVelocity = new Vector3(0, 0, -4) });
        Assert.True(crash.isPlaying);
        Assert.Equal(4 * 0.2f * 0.5f, crash.volume, 3);
    }

    [Fact]
    public void CarOnItsRoofForOverFiveSecondsIsSetUpright()
    {
        var car = Race();
        // A 180° roll puts the car on its roof; the test expects it unchanged after 200 steps,
        // then righted within 60 more, raised 0.5 m to 0.92, with velocity and spin zeroed.
        car.transform.rotation = Quaternion.Euler(0, 0, 180);
        Engine.Step(200);
        Assert.Equal(180, car.transform.localEulerAngles.z, 2);
        Assert.Equal(0.42f, car.transform.position.y, 3);
        Engine.Step(60);
        Assert.Equal(0, car.transform.localEulerAngles.z, 2);
        Assert.Equal(0.92f, car.transform.position.y, 3);
        Assert.Equal(0, car.rigidbody.velocity.magnitude + car.rigidbody.angularVelocity.magnitude, 3);
    }

    [Fact]
    public void CompressedSuspensionStiffensAndRelaxesAgain()
    {
        var car = Race();
        // 0.07 m below the resting height, so each wheel's ray meets the ground sooner.
        car.transform.position = new Vector3(0, 0.35f, 0);
        Engine.Step(1);
        var wheels = Wheels(car);
        // Each compressed value is 2.5 times the resting one checked below: 46250 / 18500 and
        // 22500 / 9000.
        Assert.Equal(new[] { 46250f, 46250f, 22500f, 22500f }, wheels.Select(w => w.suspensionSpring.spring));
        car.transform.position = new Vector3(0, 0.42f, 0);
        Engine.Step(1);
        Assert.Equal(new[] { 18500f, 18500f, 9000f, 9000f }, wheels.Select(w => w.suspensionSpring.spring));
    }
}
