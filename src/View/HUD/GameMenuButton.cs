/*
 * Once the game reports ready, a click on this button pushes a request onto
 * GameBlackboardService.OnGameMenuRequested. Before then, this code adds no callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;

namespace Rendania.View.HUD
{
    public partial class GameMenuButton : GameMB
    {
        [SerializeField] Button button;

        void Start()
        {
            CallWhenGameReady(StartButton);
        }

        void StartButton()
        {
            button.AddCallback(() => GameBlackboardService.OnGameMenuRequested.OnNext());
        }

        void EditorSetUp()
        {
            this.EnsureComponent(button, out button);
        }
    }
}
