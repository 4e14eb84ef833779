/*
 * Gives every topic the same priority, the inspector value prio (default 1), whatever topic is
 * passed.
 */
using UnityEngine;

namespace Rendania.Model.Narration {

  [CreateAssetMenu(menuName = "Rendania/Narration/Topics Prio/Flat")]
  public class FlatTopicPrio : TopicPrio {

    [SerializeField] int prio = 1;

    public override int GetPrio(TopicModel topic) {
      return prio;
    }
  }
}
