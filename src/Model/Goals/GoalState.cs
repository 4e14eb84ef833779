/*
 * Saved progress of one goal, keyed by the goal model's name. Json.NET builds it through the
 * protected parameterless constructor when loading, while other code passes the GoalModel.
 */
using Newtonsoft.Json;

namespace Rendania.Model.Goals
{
    public class GoalState
    {
        public string model;
        public int amount;
        public float floatAmount;
        public int inGameProgress;
        public float inGameFloatProgress;
        public bool tracked;
        public bool completed;
        public bool shown;
        public bool rewarded;
        public bool isLegacy;

        [JsonConstructor]
        protected GoalState()
        {
        }

        public GoalState(GoalModel model)
        {
            this.model = model.Name;
        }

        /// <summary>
        /// Clears only the two counters; flags such as completed and rewarded stay as they were.
        /// </summary>
        public void Reset()
        {
            amount = 0;
            floatAmount = 0;
        }
    }
}
