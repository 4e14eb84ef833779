/*
 * A minimal priority queue backed by an unsorted list of item–priority pairs, where a lower number
 * means higher priority. Enqueue appends in constant time, while Dequeue and Peek scan every entry
 * to find the smallest priority.
 */
using System.Collections.Generic;
using System;

namespace Rendania.Services.World
{
    public class PriorityQueue<T>
    {
        /// <summary>
        /// Entries keep insertion order, and one item may appear several times with different
        /// priorities.
        /// </summary>
        List<Tuple<T, float>> elements = new List<Tuple<T, float>>();

        public int Count => elements.Count;

        public void Enqueue(T item, float priorityValue)
        {
            elements.Add(Tuple.Create(item, priorityValue));
        }

        public T Dequeue()
        {
            // The strict less-than keeps the earliest-added entry on ties, so with priorities 2,
            // 1, 1 the item at index 1 wins. On an empty queue the access at index 0 throws.
            int bestIndex = 0;

            for (int i = 0; i < elements.Count; i++)
            {
                if (elements[i].Item2 < elements[bestIndex].Item2)
                {
                    bestIndex = i;
                }
            }

            T bestItem = elements[bestIndex].Item1;
            elements.RemoveAt(bestIndex);
            return bestItem;
        }

        public T Peek()
        {
            int bestIndex = 0;

            for (int i = 0; i < elements.Count; i++)
            {
                if (elements[i].Item2 < elements[bestIndex].Item2)
                {
                    bestIndex = i;
                }
            }

            return elements[bestIndex].Item1;
        }

        public void Clear() => elements.Clear();
    }
}
