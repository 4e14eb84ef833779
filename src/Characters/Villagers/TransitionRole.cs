using System;

namespace Rendania.Characters.Villagers
{
    /// <summary>
    /// Placeholder job held while a workplace changes hands; it is never idle and never looks for
    /// work.
    /// </summary>
    public class TransitionRole : Role
    {
        private TransitionRoleState state;
        protected override ActorRoleState State => state;

        public TransitionRole(string newProfession, Villager villager) : base(villager)
        {
            // Not registered with StateService, unlike the working roles.
            state = new TransitionRoleState(villager.Id, newProfession);
        }

        /// <summary>
        /// There is nothing to cancel or release, since this role never starts an action or joins a
        /// building.
        /// </summary>
        public override void Dispose() { }

        public override void OnActionCancelled() { }

        public override string GetState() =>
            JSON.ToJson(state);

        #region Do nothing
        /* Transition role is here to wait for the other workers to leave the workplace,
     * and substitute new workers in. Thanks to it we can block the effects 
     * if the newly joining workers cause active exclusion of another worker.
     * We don't need it when substituting a forester to forester or a hunter to hunter, 
     * since no special exclusions are active then. 
     */
        protected override bool IsIdle() =>
            false;

        /// <summary>
        /// Reaching this means a caller ignored IsIdle, which is always false here.
        /// </summary>
        public override void LookForNewTask()  =>
            throw new Exception("Transition role is never idle!");
        #endregion
    }

    [Serializable]
    public class TransitionRoleState : ActorRoleState
    {
        /// <summary>
        /// The profession the villager is switching to, kept until the change finishes.
        /// </summary>
        public string profession = "Missing";

        [Newtonsoft.Json.JsonConstructor]
        private TransitionRoleState() {
        }

        public TransitionRoleState(int villagerId, string profession) : base(villagerId) {
            this.profession = profession;
        }
    }
}
