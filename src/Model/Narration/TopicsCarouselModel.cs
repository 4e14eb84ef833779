/*
 * Narration node that groups topics and, when entered, forwards to one eligible topic. It is
 * enterable if at least one of its topics is enterable.
 */
using System.Linq;
using UnityEngine;

namespace Rendania.Model.Narration
{
    [CreateAssetMenu(menuName = "Rendania/Narration/Topics Carousel")]
    public class TopicsCarouselModel : NarrationModelObject
    {
        [SerializeField] TopicModel[] topics;

        public override bool CanTransitionTo()
        {
            foreach (TopicModel topic in topics)
            {
                if (topic.CanTransitionTo())
                {
                    return true;
                }
            }

            return false;
        }

        public override void OnTransition() => GetNext().OnTransition();

        /// <summary>
        /// Keeps only the enterable topics and shuffles them before MaxBy, so the highest priority
        /// wins and the shuffle settles ties.
        /// </summary>
        TopicModel GetNext() =>
            topics
                .Where(t => t.CanTransitionTo())
                .ToList()
                .Shuffle()
                .MaxBy(t => t.GetPrio());
    }
}
