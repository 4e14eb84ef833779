/*
 * Shows the newcomers button and keeps its state in step with NewcomersService. Click and tooltip
 * hooks are set in Start, but state is read and events are subscribed only once the game is ready.
 * The button stays hidden until newcomers have arrived or been picked. Arrival makes it clickable
 * with a sound, and picking leaves it visible but not clickable. A click requests the popup with
 * the current newcomers.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;
using UniRx;
using Rendania.Model.Orders;
using DG.Tweening;
using Rendania.Buildings.UI;
using Rendania.Model.Cornerstones;
using Rendania.Services;
using Rendania.Services.UI;
using Rendania.Model.Meta.Newcomers;
using UnityEngine.Events;

namespace Rendania.View.HUD
{
    public class NewcomersPopupButton : GameMB
    {
        [SerializeField] Button button;

        [SerializeField] SimpleTooltipRemoteTrigger tooltipTrigger;

        void Start()
        {
            StartButton();
            StartTriggers();
            CallWhenGameReady(SetUp);
        }

        void StartButton()
        {
            button.onClick.AddListener(ShowPopup);
        }

        void StartTriggers()
        {
            // Passes the methods rather than strings, so the text is built each time the trigger
            // calls them and follows the current service state.
            tooltipTrigger.SetUp(
                GetTooltipHeader,
                GetTooltipDesc
            );
        }


        void SetUp()
        {
            RestoreState();
            NewcomersService.OnNewcomersArrival.Subscribe(Enable).AddTo(this);
            NewcomersService.OnNewcomersPicked.Subscribe(Disable).AddTo(this);
        }


        void RestoreState()
        {
            // If nothing is waiting and nothing was ever picked, the button is hidden. Otherwise
            // it is visible, and clickable only while newcomers wait.
            if (!AnyNewcomersPicked() && !AreNewcomersWaitning())
            {
                Hide();
                return;
            }

            SwitchButton(AreNewcomersWaitning());
            SetActive(true);
        }


        void Enable()
        {
            SetActive(true);
            PlayEnabledSound();
            SwitchButton(true);
        }

        void Disable()
        {
            SwitchButton(false);
        }

        void Hide()
        {
            SetActive(false);
        }


        void SwitchButton(bool isInteractable)
        {
            button.interactable = isInteractable;
        }

        void PlayEnabledSound() => SoundsManager.PlaySoundEffect(Sounds.SeasonRewardsButtonShow);


        void ShowPopup()
        {
            GameBlackboardService.OnNewcomersPopupRequested.OnNext(NewcomersService.GetCurrentNewcomers());
        }


        string GetTooltipHeader()
        {
            return GetText("GameUI_NewcomersPopup_Header");
        }

        string GetTooltipDesc()
        {
            if (AreNewcomersWaitning())
                return GetText("GameUI_NewcomersPopupButton_Tooltip_Desc_Waiting");

            // A time of 150 gives FloorToInt(2.5) + 1 = 3 in the default text. Any time at or
            // below 60 falls through to the soon text.
            var time = NewcomersService.GetTimeToNextVisit();
            if (time > 60)
                return GetText("GameUI_NewcomersPopupButton_Tooltip_Desc_Default", Mathf.FloorToInt(time / 60) + 1);

            return GetText("GameUI_NewcomersPopupButton_Tooltip_Desc_Soon");
        }


        bool AnyNewcomersPicked() => NewcomersService.AnyNewcomersPicked();

        bool AreNewcomersWaitning() => NewcomersService.AreNewcomersWaitning();

        void EditorSetUp()
        {
            this.EnsureComponent(tooltipTrigger, out tooltipTrigger);
            this.EnsureComponent(button, out button, "Button");
        }
    }
}
