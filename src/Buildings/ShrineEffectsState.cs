/*
 * Holds the remaining charges of one effect group, filled from the model's charges when a shrine
 * state is created.
 */
namespace Rendania.Buildings
{
    public class ShrineEffectsState
    {
        public int chargesLeft;
    }
}
