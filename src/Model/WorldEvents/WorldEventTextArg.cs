/*
 * A serializable pair that picks a text source by index and names which of that source's texts to
 * insert.
 */
using System;

namespace Rendania.Model.WorldEvents
{
    [Serializable]
    public class WorldEventTextArg
    {
        public int sourceIndex;
        public WorldEvenTextArgType type;
    }
}
