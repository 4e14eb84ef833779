/*
 * Serializable links between narration nodes, each of which can be checked with CanExecute and
 * then followed with Execute. A standard transition enters one target, a paired transition enters
 * two in order, and an end transition raises a request to close the home popup. The Inject methods
 * let code assign targets in place of serialized ones.
 */
using Rendania.Services;
using System;
using UnityEngine;

namespace Rendania.Model.Narration
{
    [Serializable]
    public abstract class Transition : Serviceable
    {
        public abstract bool CanExecute();
        public abstract void Execute();
    }

    [Serializable]
    public class StandardTransition : Transition
    {
        [SerializeField] NarrationModelObject target;

        public override bool CanExecute() => target.CanTransitionTo();
        public override void Execute() => target.OnTransition();
        public void InjectTarget(NarrationModelObject target) => this.target = target;
        public override string ToString() => target?.Name;
    }

    [Serializable]
    public class PairedTransition : Transition
    {
        [SerializeField] NarrationModelObject target1;
        [SerializeField] NarrationModelObject target2;

        /// <summary>
        /// Both targets must be enterable, because Execute enters both.
        /// </summary>
        public override bool CanExecute() => target1.CanTransitionTo() && target2.CanTransitionTo();
        public override void Execute()
        {
            // Order matters: target1's OnTransition, including anything it chains into, runs
            // completely before target2 is entered.
            target1.OnTransition();
            target2.OnTransition();
        }
        public void InjectTargets(NarrationModelObject target1, NarrationModelObject target2)
        {
            this.target1 = target1;
            this.target2 = target2;
        }
        /// <summary>
        /// A label for this link; unset targets leave blank names around the separator.
        /// </summary>
        public override string ToString() => target1?.Name + " & " + target2?.Name;
    }

    [Serializable]
    public class EndTransition : Transition
    {
        /// <summary>
        /// Ending is never blocked.
        /// </summary>
        public override bool CanExecute() => true;
        public override void Execute() => WorldBlackboardService.HomePopupCloseRequested.OnNext();
        public override string ToString() => "END";
    }
}
