/*
 * Handles a villager's departure through two state flags. MarkToLeave sets shouldLeave, which the
 * villager's UpdateState acts on by calling Leave; Leave then sets isLeaving. Leave records the
 * loss through DieAsync, walks to the nearest storage and hides the villager. Restore resumes a
 * departure that was under way when the game was saved.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using Rendania.Services.UI;
using Rendania.Services.World;
using UnityEngine.Assertions;

namespace Rendania.Characters.Villagers
{
    public class VillagerLeavingBrain : GameMB
    {
        /// <summary>
        /// Cancels the walk to storage; Dispose cancels it and replaces it with a fresh source.
        /// </summary>
        private CancellationTokenSource cancellationToken = new();

        private Villager Villager { get; set; }
        private Role Role => Villager.role;
        private VillagerState State => Villager.state;

        public void SetUp(Villager villager) => Villager = villager;

        public void Restore(Villager villager)
        {
            Villager = villager;
            CallWhenGameReady(RestoreLeaving);
        }

        private void RestoreLeaving() => TryRestoringLeaving();

        private void TryRestoringLeaving()
        {
            if (!IsLeaving())
            {
                return;
            }

            Leave().Forget();
        }

        /// <summary>
        /// Flags the villager for the next UpdateState and stops whatever its role is doing.
        /// </summary>
        public void MarkToLeave()
        {
            State.shouldLeave = true;
            Role.StopCurrentAction();
        }

        public bool ShouldLeave() => State.shouldLeave;

        public bool IsLeaving() => State.isLeaving;

        /// <summary>
        /// isLeaving is set first so UpdateState returns early from then on. DieAsync marks a Leave
        /// loss with no dying animation and a 30-second destroy delay. It also disposes this brain,
        /// so the walk uses the freshly created token.
        /// </summary>
        public async UniTaskVoid Leave()
        {
            State.isLeaving = true;
            await Villager.DieAsync(VillagerLossType.Leave, GetLeaveReason(), false, 30);
            await GoToStorage();
            Villager.Hide();
        }

        private string GetLeaveReason()
        {
            if (!State.lossReasonKey.IsNone())
            {
                return State.lossReasonKey;
            }

            return "Villagers_LeaveReason_LowResolve";
        }

        private UniTask GoToStorage()
        {
            // MakeLastBreath stopped the agent, so it has to be restarted for the walk.
            Villager.navAgent.isStopped = false;
            return Role.GoToNearestStorage(cancellationToken);
        }

        public void Dispose()
        {
            cancellationToken.Cancel();
            cancellationToken = new CancellationTokenSource();
        }

        /// <summary>
        /// True from the moment the villager is marked until its departure is under way or done.
        /// </summary>
        public bool IsMarkedToLeave() => State.shouldLeave || State.isLeaving;
    }
}
