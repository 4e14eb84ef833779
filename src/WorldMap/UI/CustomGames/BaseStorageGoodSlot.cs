/*
 * Base for storage good slots, which subclasses fill from a good in SetUp.
 */
using Rendania.Model;

namespace Rendania.WorldMap.UI.CustomGames
{
    public abstract class BaseStorageGoodSlot : GameMB
    {
        public abstract void SetUp(Good good);
    }
}
