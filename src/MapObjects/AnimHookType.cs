/*
 * Animation hook kinds with explicit values in steps of ten.
 */
namespace Rendania.MapObjects
{
	public enum AnimHookType
	{
		Construction = 0,
		Resting = 10,
		Planting = 20,
		Harvesting = 30,
		Gathering = 40,
		Cart = 50
	}
}
