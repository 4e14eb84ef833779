/*
 * Sends world event decisions and outcomes as analytics events, each enriched with the shared
 * cycle statistics by SendWorldEvent. Init does nothing; callers invoke the two send methods
 * directly.
 */
using System.Collections.Generic;
using Rendania.Services.Analytics;
using Rendania.WorldMap;

namespace Rendania.Services.World.Analytics
{
    public class WorldEventsAnalytics : BaseWorldAnalytics
    {

        public WorldEventsAnalytics(IAnalyticsSender sender) : base(sender) { }


        public override void Init() { }

        public void SendDecisionMade(WorldEventState state, int decisionIndex)
        {
            SendWorldEvent(WorldEventDecision, new Dictionary<string, object>
            {
                {EventName, state.model},
                {DecisionIndex, decisionIndex},
                {Distance, state.field.CubicDistanceToCenter()},
            });
        }


        public void SendEventResult(WorldEventState state, bool result)
        {
            // Unlike SendDecisionMade, this takes the decision index from the stored state rather
            // than a parameter; distance is measured from the event's field to the center.
            SendWorldEvent(WorldEventResult, new Dictionary<string, object>
            {
                {EventName, state.model},
                {Result, result},
                {DecisionIndex, state.decisionIndex},
                {Distance, state.field.CubicDistanceToCenter()},
            });
        }


        private const string WorldEventDecision = "world_event_decision";
        private const string WorldEventResult = "world_event_result";

        private const string EventName = "event_name";
        private const string DecisionIndex = "decision_index";
        private const string Result = "result";
        private const string Distance = "distance";
    }
}
