/*
 * Asset holding the variants of one sound. In weighted mode GetNext picks a weighted random
 * variant. Otherwise it deals the variants in a shuffled order and plays each one once before
 * reshuffling. The deal state lives in non-serialized fields.
 */
using System.Linq;
using UnityEngine;

namespace Rendania.Model.Sound
{
    [CreateAssetMenu(menuName = "Sounds/Sound To Drag")]
    public class SoundRef : ScriptableObject
    {
        [SerializeField] bool useWieghts;

        [SerializeField] public SoundModel[] sounds = new SoundModel[1];

        /// <summary>
        /// A permutation of sound indexes, with played as the position of the next index to deal.
        /// </summary>
        int[] indexes;
        int played;

        public SoundModel GetNext()
        {
            // An empty sounds array yields null in both modes.
            if (sounds.Length == 0)
            {
                return null;
            }
            
            if (useWieghts)
            {
                return sounds.GetWeightedRandom();
            }
            
            if (WasNeverShuffled())
            {
                PrepareIndexes();
            }

            if (PlayedEverything())
            {
                ShuffleIndexes();
            }

            return sounds[indexes[played++]];
        }

        /// <summary>
        /// The permutation is also rebuilt when the sounds array changes length, so it can never
        /// point past the end of the array.
        /// </summary>
        bool WasNeverShuffled() => indexes == null || indexes.Length != sounds.Length;
        bool PlayedEverything() => played >= sounds.Length;

        void PrepareIndexes()
        {
            indexes = Enumerable.Range(0, sounds.Length).ToArray();
            indexes.Shuffle();
            played = 0;
        }

        void ShuffleIndexes()
        {
            played = 0;
            
            // With a single sound there is nothing to reorder, so the counter is just reset.
            if (sounds.Length < 2)
            {
                return;
            }
            
            int last = indexes.Last();
            indexes.Shuffle();

            // Stops the same variant from playing twice across a reshuffle. If the previous round
            // ended with index 2 and the new order starts with 2, that index is swapped to the
            // end.
            if (indexes.First() == last)
            {
                indexes[0] = indexes[indexes.Length - 1];
                indexes[indexes.Length - 1] = last;
            }
        }
    }
}
