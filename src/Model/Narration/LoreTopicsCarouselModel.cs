/*
 * A topics carousel that can be entered at most once per finished-game count. It records the count
 * when it is shown and blocks itself until another game is finished.
 */
using UnityEngine;
using UnityEngine.Assertions;
using Cysharp.Threading.Tasks;
using UniRx;

namespace Rendania.Model.Narration {
  [CreateAssetMenu(menuName = "Rendania/Narration/Lore Topics Carousel")]
  public class LoreTopicsCarouselModel : TopicsCarouselModel {

    public override bool CanTransitionTo() {
      if (HasSeenLore()) {
        return false;
      }
      return base.CanTransitionTo();
    }

    /// <summary>
    /// Seen while gamesFinished has not grown past the stored value. After showing at 5 finished
    /// games, it stays blocked until the count reaches 6.
    /// </summary>
    bool HasSeenLore() {
      return MetaStateService.Stats.gamesFinished <= NarrationState.lastLoreTopicShownGame;
    }

    void SetAsSeen() {
      NarrationState.lastLoreTopicShownGame = MetaStateService.Stats.gamesFinished;
    }

    /// <summary>
    /// Marks the topic as seen before the base transition runs, so the count is recorded even if
    /// the base logic re-checks CanTransitionTo.
    /// </summary>
    public override void OnTransition() {
      SetAsSeen();
      base.OnTransition();
    }
  }
}
