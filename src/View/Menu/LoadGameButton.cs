/*
 * Handles the menu's continue button. A click resumes the saved game when one exists and is
 * flagged active; otherwise it opens the world map. The menu-loaded funnel event is sent once the
 * meta controller is ready.
 */
using Cysharp.Threading.Tasks;
using Rendania.Model.Meta;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.Menu
{
    public class LoadGameButton : MB
    {
        [SerializeField]
        private Button button;

        private void Start()
        {
            button.onClick.AddListener(OnClick);
            CallWhenMetaControllerReady(SendLandingAnalytics);
        }

        private void OnClick()
        {
            if (HasActiveState())
            {
                LoadGame();
                return;
            }
            LoadWorldMap();
        }

        private bool HasActiveState()
        {
            // A stored save file alone is not enough. The meta state must also report an active
            // game, otherwise the click falls through to LoadWorldMap.
            return GameSaveService.IsSaveStored() && MetaStateService.Gameplay.hasActiveGame;
        }

        private void LoadGame()
        {
            // The save service is asked to load before the controller switches into the game.
            GameSaveService.RequestLoading();
            Controller.LoadGame().Forget();
        }

        private void LoadWorldMap()
        {
            Controller.LoadWorldMap().Forget();
        }

        private void SendLandingAnalytics()
        {
            AnalyticsService.Funnel.MenuLoaded();
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(button, out button);
        }
    }
}
