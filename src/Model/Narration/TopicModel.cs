/*
 * Narration topic that can be entered when all of its requirements pass. On entry it counts itself
 * as shown in the shared topic state, runs its actions, then follows its initial transition to the
 * next node. Its priority comes from a pluggable TopicPrio.
 */
using System.Collections.Generic;
using Rendania.Model.State;
using UnityEngine;

namespace Rendania.Model.Narration
{
    [CreateAssetMenu(menuName = "Rendania/Narration/Topic")]
    public class TopicModel : NarrationModelObject
    {
        public TopicPrio prio;
        public Transition initialTransition;

        public TopicRequirement[] requirements = new TopicRequirement[0];
        public NarrationAction[] actions = new NarrationAction[0];

        public Dictionary<string, TopicState> TopicsState => NarrationState.topics;

        public int GetPrio() => prio.GetPrio(this);

        /// <summary>
        /// All requirements must pass, and an empty requirements array always allows entry.
        /// </summary>
        public override bool CanTransitionTo()
        {
            foreach (TopicRequirement condition in requirements)
            {
                if (!condition.IsMeet(this))
                {
                    return false;
                }
            }
            
            return true;
        }

        public override void OnTransition()
        {
            // Recording the topic as seen first means requirements checked later in the same
            // chain, such as NeverShownRequirement, already see this topic as shown.
            SaveAsSeen();
            ExecuteActions();
            initialTransition.Execute();
        }

        void SaveAsSeen()
        {
            // State is keyed by asset Name. On the first showing an entry is created at 0 and
            // immediately incremented to 1.
            if (!TopicsState.ContainsKey(Name))
            {
                TopicsState.Add(Name, CreateNewState());
            }

            TopicsState[Name].amountShown++;
        }

        void ExecuteActions()
        {
            foreach (NarrationAction action in actions)
            {
                action.Execute(this);
            }
        }

        TopicState CreateNewState() => new TopicState()
        {
            model = Name,
            amountShown = 0,
        };
    }
}
