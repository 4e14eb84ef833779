/*
 * Plays the listed dialogues one at a time in shuffled order, reshuffling only after every
 * dialogue has been played. The shuffled index array and the played counter persist between
 * transitions on the asset instance, and a reshuffle keeps the same dialogue from playing twice in
 * a row across rounds.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using Cysharp.Threading.Tasks;
using UniRx;

namespace Rendania.Model.Narration {
  [CreateAssetMenu(menuName = "Rendania/Narration/Dialogues Carousel")]
  public class DialoguesCarouselModel : NarrationModelObject {

    [SerializeField]
    DialogueModel[] dialogues;

    /// <summary>
    /// Shuffled positions into dialogues. played counts how many have been used in the current
    /// round.
    /// </summary>
    int[] indexes;
    int played;

    public override bool CanTransitionTo() {
      return true;
    }

    /// <summary>
    /// Hands the transition to the chosen dialogue, which publishes itself on the blackboard.
    /// </summary>
    public override void OnTransition() {
      GetNext().OnTransition();
    }

    /// <summary>
    /// The index array is rebuilt if it is missing or its length no longer matches dialogues. The
    /// array is reshuffled once a full round has been played, then the next position is returned
    /// and played is advanced.
    /// </summary>
    DialogueModel GetNext() {
      Assert.IsTrue(dialogues.Length > 0, $"{Name} has no dialogues to draw from!");

      if (WasNeverShuffled()) {
        PrepareIndexes();
      }
      if (PlayedEverything()) {
        ShuffleIndexes();
      }
      return dialogues[indexes[played++]];
    }

    /// <summary>
    /// A length mismatch also counts, so adding or removing dialogues forces a fresh shuffle.
    /// </summary>
    bool WasNeverShuffled() {
      return indexes == null || indexes.Length != dialogues.Length;
    }

    bool PlayedEverything() {
      return played >= dialogues.Length;
    }

    void PrepareIndexes() {
      indexes = Enumerable.Range(0, dialogues.Length).ToArray();
      indexes.Shuffle();
      played = 0;
    }

    /// <summary>
    /// With fewer than two dialogues only the counter is reset, since no ordering is possible. For
    /// example, with three dialogues, a round [2,0,1] ends with previousLast = 1; if the shuffle
    /// gives [1,2,0], the first and last entries are swapped to [0,2,1], so dialogue 1 is not
    /// repeated.
    /// </summary>
    void ShuffleIndexes() {
      played = 0;

      if (dialogues.Length < 2) {
        return;
      }

      var previousLast = indexes.Last();
      indexes.Shuffle();

      if (indexes.First() == previousLast) {
        indexes[0] = indexes[indexes.Length - 1];
        indexes[indexes.Length - 1] = previousLast;
      }
    }
  }
}
