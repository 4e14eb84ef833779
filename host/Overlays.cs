// The start (host/): the objects of scene 1 that show the settlement at a glance: the HUD's woodcutters button, the
// overlays over the buildings while a key is held (recipes H, blight B, rainpunk J) or race mode is on (workers), the
// markers of deposits, ore and springs (Tab, and those in reach while a hut, mine or extractor is placed), and the
// ranges drawn while a camp, hearth, gatherer hut or workshop is placed or inspected; in scene 0, the app's
// screenshot maker, whose F12 hides and shows the HUD.
using System.Linq;
using Rendania.Buildings.UI;
using Rendania.Controller.Buildings;
using Rendania.MapObjects.UI;
using Rendania.MapTools;
using Rendania.Tools;
using Rendania.View.HUD;
using Rendania.View.HUD.Woodcutters;
using UnityEngine;

namespace Rendania.Host
{
    public static partial class Program
    {
        static void SettlementOverlays(GameObject hud)
        {
            // left click takes all woodcutters off, right puts one in the emptiest camp, middle takes one off
            var woodcutters = Ui<WoodcuttersHUD>(hud, "WoodcuttersHUD");
            Set(woodcutters, "tooltipTrigger", woodcutters.gameObject.AddComponent<SimpleTooltipRemoteTrigger>());
            Set(woodcutters, "redIcon", Resources.Load<Sprite>("HUD/WoodcuttersRedIcon"));
            Set(woodcutters, "greenIcon", Resources.Load<Sprite>("HUD/WoodcuttersGreenIcon"));
            Fill(woodcutters);

            // the overlays, each list a hidden template that is copied for each building
            Fill(Ui<RecipesOverlaysManager>(hud, "RecipesOverlaysManager"));
            Fill(Ui<BlightOverlaysManager>(hud, "BlightOverlaysManager")).GetComponentInChildren<BlightHearthOverlay>(true).gameObject.SetActive(false);
            // an engine's slot lies in the slots' parent, which the overlay shows once the engines are unlocked
            var rainpunk = Fill(Ui<RainpunkOverlaysManager>(hud, "RainpunkOverlaysManager")).GetComponentInChildren<BuildingRainpunkOverlay>(true);
            rainpunk.GetComponentInChildren<Rendania.Buildings.UI.Rainpunk.EnginePanel>(true).transform.SetParent(rainpunk.GetComponentsInChildren<Transform>(true).First(t => t.name == "SlotsParent"), false);
            var workers = Ui<WorkersOverlaysManager>(hud, "WorkersOverlaysManager");
            var overlay = Fill(Ui<BuildingWorkersOverlay>(workers.gameObject, "BuildingWorkersOverlay"));
            overlay.gameObject.SetActive(false);
            Set(workers, "prefab", overlay);
            Fill(workers);
            Fill(Ui<DepositsIndicatorsController>(hud, "DepositsIndicatorsController"));
            Fill(Ui<OreIndicatorsController>(hud, "OreIndicatorsController"));
            Fill(Ui<SpringsIndicatorController>(hud, "SpringsIndicatorController"));

            // the ranges, beside the other controllers of the buildings on the map
            var controllers = Inactive("AreasControllers");
            controllers.AddComponent<CampsAreaController>();
            controllers.AddComponent<HearthsAreaController>();
            var huts = controllers.AddComponent<GathererHutsAreaController>();
            var area = Child(controllers, "GathererArea").AddComponent<GridArea>();
            Set(area, "meshes", new Rendania.View.Utils.MeshGridShapeWithEdgesGenerator[0]);
            area.gameObject.SetActive(false);
            Set(huts, "prefab", area);
            var network = controllers.AddComponent<WorkshopsNetworkController>();
            var line = Child(controllers, "NetworkLine").AddComponent<LineRenderer>();
            line.gameObject.SetActive(false);
            Set(network, "lines", new System.Collections.Generic.List<LineRenderer> { line });
            controllers.SetActive(true);

            // the HUD on the engine's UI layer, which the overlay camera draws while its culling mask takes it
            foreach (var t in hud.GetComponentsInChildren<Transform>(true)) t.gameObject.layer = LayerMask.NameToLayer(Rendania.Services.UIService.hudLayer);
        }

        // scene 0: the app's screenshot maker, kept with the main controller
        static void AppTools(GameObject main) => Child(main, "ScreenshotMaker").AddComponent<ScreenshotMaker>();
    }
}
