/*
 * Enum for how a villager is lost, with None as the default 0.
 */
namespace Rendania.Characters.Villagers
{
	public enum VillagerLossType
	{
		None,
		Death,
		Leave
	}
}
