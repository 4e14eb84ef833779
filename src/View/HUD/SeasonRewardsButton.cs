/*
 * Shows a season rewards button while CornerstonesService has a pick open. Event subscriptions
 * start in Start, and once the game is ready the current pick decides whether the button is hidden
 * or shown. Any change to picks shows it with a sound. It hides after rewards are picked only if
 * no pick remains. In debug mode a dev input can also open the popup.
 */
using System;
using System.Linq;
using Rendania.Buildings.UI.Rewards;
using Rendania.Model;
using Rendania.Model.Cornerstones;
using Rendania.Services;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;
using Unit = UniRx.Unit;


namespace Rendania.View.HUD
{
    public class SeasonRewardsButton : GameMB
    {
        [SerializeField] Button button;

        /// <summary>
        /// Read from the service on each access, so it reflects the current pick. Null means there
        /// is no pick.
        /// </summary>
        RewardPickState State => CornerstonesService.GetCurrentPick();

        void Start()
        {
            StartButton();
            PrepareForEvents();
            CallWhenGameReady(SetUp);
            SetUpDebugUpdate(DebugUpdate);
        }

        void SetUp()
        {
            CheckForOngoingPick();
        }

        void StartButton()
        {
            button.onClick.AddListener(ShowPopup);
        }

        void PrepareForEvents()
        {
            CornerstonesService.OnPicksChanged.Subscribe(_ => Show()).AddTo(this);
            CornerstonesService.OnRewardsPicked.Where(_ => HasNoPick()).Subscribe(_ => Hide()).AddTo(this);
        }

        void CheckForOngoingPick()
        {
            if (HasNoPick())
            {
                Hide();
                return;
            }

            // Show also plays the sound, so a pick already open when the game becomes ready is
            // announced too.
            Show();
        }

        bool HasNoPick() => State == null;


        void Show()
        {
            PlayShowSound();
            SetActive(true);
        }

        void Hide()
        {
            SetActive(false);
        }


        void PlayShowSound() => SoundsManager.PlaySoundEffect(Sounds.SeasonRewardsButtonShow);


        void ShowPopup()
        {
            GameBlackboardService.OnRewardsPopupRequested.OnNext();
        }

        void DebugUpdate()
        {
            if (!IsDebugMode)
                return;

            if (InputService.WasTriggered(InputConfig.DevSeasonRewardsButton))
                ShowPopup();
        }

        void EditorSetUp()
        {
            this.EnsureComponent(button, out button, "Button");
        }
    }
}
