/*
 * Returns elements in shuffled rounds: each index of the list is handed out once per round, and a
 * new round reshuffles.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Services;

namespace Rendania.Tools.Recording
{
    public class Randomizer<T>
    {
        private int[] indexes;
        private int used;
        
        public T GetRandomFrom(IList<T> elements) {
            if (WasNeverShuffled(elements.Count)) {
                PrepareIndexes(elements.Count);
            }

            // Reshuffling keeps the previous round's last index out of the new first slot, so no
            // element repeats across a round boundary; e.g. after order [2,0,1], a reshuffle
            // starting with 1 swaps it to the end.
            if(PlayedEverything(elements.Count)) {
                ShuffleIndexes(elements.Count);
            }

            return elements[indexes[used++]];
        }

        private bool WasNeverShuffled(int length) {
            // A change in list size rebuilds the permutation and restarts the round.
            return indexes == null || !(indexes.Length == length);
        }

        private bool PlayedEverything(int length) {
            return used >= length;
        }

        private void PrepareIndexes(int length) {
            indexes = Enumerable.Range(0, length).ToArray();
            indexes.Shuffle();
            used = 0;
        }

        private void ShuffleIndexes(int length) {
            used = 0;

            if (length < 2) {
                return;
            }
            
            var last = indexes.Last();
            indexes.Shuffle();
            if (indexes.First() == last) {
                indexes[0] = indexes[^1];
                indexes[^1] = last;
            }
        }
    }
}
