using System.Collections.Generic;
using Rendania.Model.State.Goals;

namespace Rendania.Services
{
    /** 
     * Service that calculates open goals based on gameState.
     */
    public interface IGameGoalsService : IGameService, IService
    {
        /// <summary>
        /// Call again after a state change so goals match the current state.
        /// </summary>
        void RecalculateGameGoals();
        void MarkGoalsAsShown();
        /// <summary>
        /// Returns completed goals not yet shown; MarkGoalsAsShown clears this list.
        /// </summary>
        List<string> GetUnshownCompletedGoals();
    }
}
