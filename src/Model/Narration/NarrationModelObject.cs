/*
 * Base for narration nodes: CanTransitionTo gates entry, OnTransition enters, and NarrationState
 * exposes the shared narration state.
 */
using Rendania.Model.State;

namespace Rendania.Model.Narration
{
    public abstract class NarrationModelObject : SO
    {
        public NarrationState NarrationState => MetaStateService.Narration;
        public abstract void OnTransition();
        public abstract bool CanTransitionTo();
    }
}
