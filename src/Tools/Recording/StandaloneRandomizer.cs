/*
 * Binds a fixed list to Randomizer so callers can draw from it without passing the list each time.
 */
using System.Collections.Generic;

namespace Rendania.Tools.Recording
{
    public class StandaloneRandomizer<T> : Randomizer<T>
    {

        private readonly IList<T> elements;

        public StandaloneRandomizer(IList<T> elements) {
            this.elements = elements;
        }
        
        public T GetRandom() => GetRandomFrom(elements);
    }
}
