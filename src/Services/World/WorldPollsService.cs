/*
 * Decides whether caravan options may be picked when viewer polls are in play. It lazily builds
 * one shared pick state describing the caravan choice and passes it to the poll service. Without
 * an active poll system, every caravan can be picked and no poll exists.
 */
using Rendania.Model;

namespace Rendania.Services.World
{
    public class WorldPollsService : Service, IWorldPollsService
    {
        /// <summary>
        /// Created once on first use and then reused, so its id and option count stay fixed for the
        /// service's lifetime.
        /// </summary>
        SimplePickState caravanPickState;

        public bool CanPickCaravan(int index)
        {
            if (!Serviceable.TwitchPollService.IsPollSystemActive())
                return true;
            return Serviceable.TwitchPollService.CanPick(GetCaravanPickState(), index);
        }

        public IPickState GetCaravanPickState()
        {
            if (caravanPickState == null) {
                caravanPickState = CreateCaravanPickState();
            }
            return caravanPickState;
        }

        SimplePickState CreateCaravanPickState()
            => new SimplePickState()
            {
                id = Serviceable.TwitchService.GetUniqueTwitchId(),
                type = PickStateType.Caravan,
                optionsAmount = Serviceable.MetaStateService.EmbarkBonuses.caravans.Count
            };

        public bool HavePollForCaravan()
        {
            // A poll needs both the active poll system and a caravan poll mode other than
            // Inactive.
            if (!Serviceable.TwitchPollService.IsPollSystemActive() || Serviceable.TwitchPrefsService.CaravanPollMode.Value == Twitch.TwitchPollMode.Inactive)
                return false;
            return Serviceable.TwitchPollService.HavePollFor(GetCaravanPickState());
        }
    }
}
