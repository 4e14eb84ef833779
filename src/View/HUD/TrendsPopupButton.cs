/*
 * Clicking this button pushes a Unit value onto GameBlackboardService.TrendsPopupRequested. The
 * listener is added in Start, and the button keeps no state of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;
using UnityEngine.Assertions;
using static DG.Tweening.DOTween;
using Unit = UniRx.Unit;

namespace Rendania.View.HUD
{
    public class TrendsPopupButton : GameMB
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
            GameBlackboardService.TrendsPopupRequested.OnNext(Unit.Default);
        }


        void EditorSetUp()
        {
            this.EnsureComponent(button, out button);
        }
    }
}
