/*
 * Clicking this button pushes a Unit value onto GameBlackboardService.ResolvePopupRequested. The
 * listener is added in Start without waiting for the game to be ready.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;
using UnityEngine.Assertions;
using Unit = UniRx.Unit;

namespace Rendania.View.HUD
{
    public class ResolvePopupButton : GameMB
    {
        [SerializeField] Button button;

        void Start()
        {
            StartButton();
        }

        void StartButton()
        {
            button.onClick.AddListener(ShowPopup);
        }


        void ShowPopup()
        {
            GameBlackboardService.ResolvePopupRequested.OnNext(Unit.Default);
        }

        void EditorSetUp()
        {
            this.EnsureComponent(button, out button);
        }
    }
}
