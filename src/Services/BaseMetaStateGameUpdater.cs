/*
 * Gives derived updaters shortcuts to the current game's conditions state and to the
 * not-regular-game check.
 */
using Rendania.Model.State;

namespace Rendania.Services
{
    public class BaseMetaStateGameUpdater : Serviceable
    {
        protected ConditionsState Conditions => StateService.Conditions;

        protected bool IsNotRegularGame()
        {
            return ConditionsService.IsNotRegularGame();
        }
    }
}
