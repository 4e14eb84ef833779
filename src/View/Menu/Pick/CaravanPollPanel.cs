/*
 * Caravan-specific settings for the shared poll panel. The pick state comes from the world polls
 * service, the mode from the Twitch prefs, and the options are indexes.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Events;
using UnityEngine.UI;
using Rendania.Model.State;
using Rendania.Services;
using Rendania.Services.Twitch;
using Rendania.View.HUD;
using Rendania.WorldMap;
using Rendania.Model;

namespace Rendania.View.Menu.Pick
{
    public class CaravanPollPanel : BasePollPanel, IWorldObject
    {
        protected override IPickState State => this.GetWorldPollsService().GetCaravanPickState();


        protected override TwitchPollMode GetPollMode()
        {
            return MB.TwitchPrefsService.CaravanPollMode.Value;
        }

        protected override string[] GetOptions()
        {
            return GetIndexesAsOptions();
        }

        protected override void OnPollStarted()
        {
            // Leaves no caravan chosen while the poll runs; CaravanPickPanel also clears it when
            // it locks slots.
            this.GetWorldBlackboardService().PickedCaravan.Value = null;
        }

    }
}
