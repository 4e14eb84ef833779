/*
 * Feeds the base poll panel from the current cornerstone pick. The pick state, its options as an
 * array and the Twitch-preferences poll mode are each fetched again on every call.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Rendania.Model;
using Rendania.Services.Twitch;
using Rendania.View.HUD.Twitch;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD
{
    public class RewardsPickPollPanel : BasePollPanel
    {
        protected override IPickState State => CornerstonesService.GetCurrentPick();

        protected override TwitchPollMode GetPollMode() => MB.TwitchPrefsService.CornerstonesPollMode.Value;

        protected override string[] GetOptions() => CornerstonesService.GetCurrentPick().options.ToArray();
    }
}
