// The start (host/): scene 3's views of what has been played: the cycle end popup's panels (FinishButton) of what ending
// the cycle grants, the currencies gained and spent, and the cycle's games and modifiers; the games history
// (GamesHistoryPopupButton) of the settlements that GameHistoryCreator records; the goals popup's stats
// (CapitalGoalsButton); and the wiki's cornerstones and traders tabs, beside the panels that host/WorldMenu.cs gives it.
using Rendania.View.UI.Wiki;
using Rendania.WorldMap.UI;
using Rendania.WorldMap.UI.Goals;
using Rendania.WorldMap.UI.History;
using UnityEngine;

namespace Rendania.Host
{
    public static partial class Program
    {
        static void WorldRecords(GameObject hud)
        {
            var cycleEnd = hud.GetComponentInChildren<WorldCycleEndPopup>(true).transform.Find("Content").gameObject;
            Fill(Ui<CycleRewardsPanel>(cycleEnd, "CycleRewardsPanel"));
            Fill(Ui<CycleEndResourcesPanel>(cycleEnd, "CycleEndResourcesPanel"));
            Fill(Ui<CycleStatsPanel>(cycleEnd, "CycleStatsPanel"));

            MenuButton<GamesHistoryPopupButton>(hud);
            Pop<GamesHistoryPopup>(hud);

            var goals = hud.GetComponentInChildren<GoalsPopup>(true).transform.Find("Content").gameObject;
            Fill(Ui<GoalsStatsPanel>(goals, "GoalsStatsPanel"));
        }

        // the wiki's panels given, then its cornerstones and traders tabs (world map and settlement)
        static WikiCategoryPanel[] WikiTabs(GameObject content, params WikiCategoryPanel[] panels) =>
            [.. panels, Fill(Ui<WikiEffectsPanel>(content, "WikiEffectsPanel")), Fill(Ui<WikiTradersPanel>(content, "WikiTradersPanel"))];
    }
}
