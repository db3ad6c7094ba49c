using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CarTests
{
    static Car Race(string ground = "Tarmac")
    {
        Engine.Clear();
        return Program.RaceScene(ground);
    }

    static WheelCollider[] Wheels(Car car) =>
        car.frontWheels.Concat(car.rearWheels).Select(Program.WheelOf).ToArray();

    [Theory]
    [InlineData(0, new[] { false, false, true, true })]
    [InlineData(1, new[] { true, true, false, false })]
    [InlineData(2, new[] { true, true, true, true })]
    public void ThrottleDrivesOnlyTheDriveWheels(int drivetype, bool[] driven)
    {
        var car = Race();
        car.Drivetype = drivetype;
        car.throttle = 1;
        car.rigidbody.velocity = new Vector3(0, 0, 15);
        Engine.Step(1);
        // TopSpeed 20, Acceleration 400 at 15 m/s gives 300, times the throttle eased 20% toward 1.
        var wheels = Wheels(car);
        for (int i = 0; i < 4; i++)
            Assert.Equal(driven[i] ? 0.2f * 300 : 0, wheels[i].motorTorque, 1);
    }
}
