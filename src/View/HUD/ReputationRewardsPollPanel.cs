/*
 * Supplies the shared poll panel base with the current reputation-reward pick. Its poll mode comes
 * from the blueprints poll preference, and its options are the building names of that pick's
 * options.
 */
using System.Linq;
using Rendania.Model;
using Rendania.Model.State;
using Rendania.Services.Twitch;
using UniRx;

namespace Rendania.View.HUD
{
    public class ReputationRewardsPollPanel : BasePollPanel
    {
        protected override TwitchPollMode GetPollMode() =>
            MB.TwitchPrefsService.BlueprintsPollMode.Value;

        protected override string[] GetOptions() =>
            GameMB.StateService.ReputationRewards.currentPick.options
                .Select(o => o.building)
                .ToArray();

        protected override IPickState State => GameMB.StateService.ReputationRewards.currentPick;
    }
}
