/*
 * Steers one missile object toward a single villager with the Pathfinding package's AILerp and
 * destination setter, and kills the villager when it gets close. Kill stores the state and effect
 * model, places the missile at the state's saved position, and sets the agent's speed and target.
 * It then polls every half second, copying the current pose back into the state, until the target
 * is dead or within 0.5 units. The missile object destroys itself once it has finished.
 */
using Cysharp.Threading.Tasks;
using Rendania.Characters.Villagers;
using Rendania.Model;
using Rendania.Model.Effects.Events;
using Rendania.Model.Sound;
using Rendania.Model.State;
using Pathfinding;
using UnityEngine;

namespace Rendania.Controller.Events
{
    public class DeathMissile : GameMB
    {
        void EditorSetUp()
        {
            this.EnsureComponent(navAgent, out navAgent);
            this.EnsureComponent(destinationSetter, out destinationSetter);
        }

        public async UniTask Kill(DeathMissileState state, VillagersDeathMissileEffectModel model)
        {
            this.state = state;
            this.model = model;

            SetUpVillager();
            if (villager == null)
            {
                Log.Warning($"Skipping death missile, villager [{state.villagerId}] is already dead");
                Destroy();
                return;
            }

            // The object stays inactive while position, speed and target are applied, and is
            // reactivated afterwards.
            SetActive(false);
            SetUpNavAgent();
            UpdateNavAgent();
            SetActive(true);

            await UpdatePath();
            KillVillager();
            Destroy();
        }

        void SetUpVillager()
        {
            villager = GameMB.VillagersService.IsAlive(state.villagerId) ? GameMB.VillagersService.GetVillager(state.villagerId) : null;
        }

        void SetUpNavAgent()
        {
            transform.position = state.pose.position;
            navAgent.speed = model.missileSpeed;
        }

        async UniTask UpdatePath()
        {
            // Copying the pose into the state each 0.5 s keeps the stored position current;
            // SetUpNavAgent starts a missile from that stored position.
            while (IsTargetAlive() && HasReachedDestination() == false)
            {
                UpdateState();
                await Tasks.DelaySec(0.5f, GetDestroyToken(), true);
            }
        }

        bool IsTargetAlive() => villager != null && villager.state.isAlive;

        void UpdateNavAgent()
        {
            destinationSetter.target = villager.transform;
        }

        void UpdateState()
        {
            state.pose.position = transform.position;
            state.pose.rotation = transform.rotation;
        }

        void KillVillager()
        {
            // Checked again because the loop also ends when the target died some other way.
            if (IsTargetAlive() == false)
                return;

            // A missing deathSound passes null through the null-conditional call.
            villager.Die(VillagerLossType.Death, model.reason.key, true, model.deadBodyDuration, deathSound?.GetNext());
        }

        /// <summary>
        /// Reads villager.transform, so in the loop it runs only after IsTargetAlive has confirmed
        /// a villager.
        /// </summary>
        protected bool HasReachedDestination() => Vector3.Distance(transform.position, villager.transform.position) <= 0.5f;

        [SerializeField] AILerp navAgent;
        [SerializeField] AIDestinationSetter destinationSetter;
        [SerializeField] SoundRef deathSound;

        DeathMissileState state;
        VillagersDeathMissileEffectModel model;
        Villager villager;
    }
}
