// The start (host/): the objects of scene 3, the world map.
using Rendania.Controller;
using Rendania.Model;
using Rendania.Model.Narration;
using Rendania.Model.Sound;
using Rendania.Sound;
using Rendania.View.Cameras;
using Rendania.View.Loading;
using Rendania.View.Menu;
using Rendania.WorldMap.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rendania.Host
{
    public static partial class Program
    {
        // ---- scene 3: the world controller with its references, the camera and the world map ----
        static void BuildWorldMapScene()
        {
            // Each of the four objects made here (camera, world, map, HUD) gets SetActive(true)
            // only after all the components and references below are in place.
            var cameraObject = Inactive("Main Camera");
            var camera = cameraObject.AddComponent<Camera>();
            var cameraController = cameraObject.AddComponent<WorldCameraController>();

            var world = Inactive("WorldController");
            var refs = world.AddComponent<WorldRefs>();
            // Both fields hold the one asset loaded from the Resources path "NPCs/Default"; if
            // nothing is found there, both are null.
            refs.defaultNPC = refs.ironmanNPC = Resources.Load<NPCModel>("NPCs/Default");
            var controller = world.AddComponent<WorldController>();
            // The controller takes the camera, refs and camera controller made above, so those
            // must exist before these calls.
            Set(controller, "mainCamera", camera);
            Set(controller, "refs", refs);
            Set(controller, "cameraController", cameraController);

            var map = Inactive("WorldMap");
            var worldMap = map.AddComponent<WorldMap.WorldMap>();
            Set(worldMap, "fieldPrefab", Resources.Load<WorldMap.WorldField>("World/WorldField"));
            Set(worldMap, "fieldsParent", Child(map, "Fields").transform);

            var hud = Inactive("WorldHUD");
            hud.AddComponent<Canvas>();
            hud.AddComponent<GraphicRaycaster>();
            // Order matters here: WorldViews builds the goals popup that WorldRecords later finds
            // by type, and WorldTooltips adds a RectTransform to every pointer-enter handler
            // already under the HUD, so it runs after the builders that add them.
            MenuButton<QuitWorldButton>(hud);
            Decision(hud);
            IronmanViews(hud, map);
            ChallengeViews(hud);
            WorldMenu(hud);
            WorldViews(map, hud);
            WorldAppViews(world);
            TutorialWorld(hud);
            WorldHoldings(map, hud);
            WorldGamesMap(hud);
            WorldTooltips(hud);
            WorldRecords(hud);

            // The world controller comes on first, then the camera, the map and the HUD.
            world.SetActive(true);
            cameraObject.SetActive(true);
            map.SetActive(true);
            hud.SetActive(true);
            // These two run only after the four objects are active.
            EmbarkViews(map);
            KeysBlockers();
        }
    }
}
