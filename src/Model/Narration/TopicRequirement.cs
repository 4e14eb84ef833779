/*
 * Requirements evaluated against a topic. IsMeet wraps every check and short-circuits to true in
 * narration debug mode, so subclasses only implement IsRequirementMeet.
 */
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Narration
{
    public abstract class TopicRequirement : Serviceable
    {
        protected abstract bool IsRequirementMeet(TopicModel topic);

        public bool IsMeet(TopicModel topic)
        {
            // With the narration debug mode on, every topic requirement passes, which makes all
            // topics reachable.
            if (IsDebugMode && DebugModes.Narration)
            {
                return true;
            }

            return IsRequirementMeet(topic);
        }
    }

    public class NeverShownRequirement : TopicRequirement
    {
        /// <summary>
        /// Passes only while no state entry exists for the topic, and TopicModel creates that entry
        /// on its first transition.
        /// </summary>
        protected override bool IsRequirementMeet(TopicModel topic) =>
            !MetaStateService.Narration.topics.ContainsKey(topic.Name);
    }

    public class TopicShownRequirement : TopicRequirement
    {
        [SerializeField] TopicModel required;

        /// <summary>
        /// Checks a different topic, the configured one, not the topic being evaluated.
        /// </summary>
        protected override bool IsRequirementMeet(TopicModel topic) =>
            MetaStateService.Narration.topics.TryGetValue(required.Name, out var state)
            && state.amountShown > 0;
    }
}
