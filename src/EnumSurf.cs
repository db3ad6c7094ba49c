/// <summary>
/// The surface numbers that Car.UpdateWheel gives the ground's physic materials.
/// </summary>
public enum EnumSurf
{
	Tarmac = 1,
	Dirt = 2,
	Grass = 3
}
