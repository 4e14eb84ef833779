/*
 * When a new game starts, sends one initial_effects_picked event listing, by position, the names
 * of the embark rewards picked.
 */
using System.Collections.Generic;

namespace Rendania.Services.Analytics
{
    public class GameStartAnalytics : BaseAnalytics
    {
        const string EffectsPicked = "initial_effects_picked";
        const string PickedPrefix = "picked_";


        public GameStartAnalytics(IAnalyticsSender sender) : base(sender) {}


        public void NewGameStarted()
        {
            SendBuildingsPicked();
        }


        void SendBuildingsPicked()
        {
            SendEvent(EffectsPicked, GetPickedEffects());
        }


        Dictionary<string, object> GetPickedEffects()
        {
            Dictionary<string, object> result = new();

            // Keys follow list order: two picked rewards give picked_0 and picked_1. An empty list
            // sends the event with no parameters of its own.
            for (int i = 0; i < MetaStateService.EmbarkBonuses.rewardsPicked.Count; i++)
            {
                result.Add(
                    $"{PickedPrefix}{i}",
                    MetaStateService.EmbarkBonuses.rewardsPicked[i].name);
            }
            return result;
        }
    }
}
