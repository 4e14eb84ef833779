// The start (host/): the world map's menu in scene 3: WorldMenuButton, WorldMenuPopup with the options popup, the
// decision popup that the options ask through, the wiki that it asks for, and the reloader that follows a change of language.
using Rendania.View;
using Rendania.View.Popups;
using Rendania.View.UI.Wiki;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Host
{
    public static partial class Program
    {
        static void WorldMenu(GameObject hud)
        {
            hud.AddComponent<LanguageWorldReloader>();
            MenuButton<WorldMenuButton>(hud);
            var (popup, content) = Popup<WorldMenuPopup>(hud);
            Set(popup, "optionsButton", Ui<Button>(content, "WorldOptions"));
            Set(popup, "closeButton", Ui<Button>(content, "WorldMenuClose"));
            Set(popup, "hideButton", Ui<Button>(content, "WorldMenuHide"));
            var report = Ui<Button>(content, "WorldReport");
            Set(popup, "reportButton", report);
            Set(popup, "reportButtonText", Text(report.gameObject, "Text"));
            Set(popup, "wikiButton", Ui<Button>(content, "WorldWiki"));
            Set(popup, "canvasGroup", popup.gameObject.AddComponent<CanvasGroup>());
            Set(popup, "optionsPopup", Options(hud));
            Wiki(hud);
        }

        /// <summary>The wiki popup with its categories' panels, as the world menu and the settlement's game menu ask for it.</summary>
        static void Wiki(GameObject hud) => Pop<WikiPopup>(hud, (wiki, content) =>
        {
            var basic = Ui<WikiBasicPanel>(content, "WikiBasicPanel");
            Set(basic, "activeMarker", wiki.gameObject);
            Set(wiki, "panels", WikiTabs(content, Fill(basic), Fill(Ui<WikiRacesPanel>(content, "WikiRacesPanel")), Fill(Ui<WikiBuildingsPanel>(content, "WikiBuildingsPanel"))));
        });
    }
}
