/*
 * Drives the button that opens the goals popup. It is clickable only when the goals perk is
 * enabled, and shows a locked tooltip otherwise. It rechecks that state when enabled after
 * services load and whenever a capital upgrade unlocks. On every update it refreshes an optional
 * badge with the number of goals ready to collect.
 */
using Rendania.View.HUD;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI
{
    public class CapitalGoalsButton : WorldMB
    {
        [SerializeField] bool playShowAnim = true;
        [SerializeField] Button button;
        [SerializeField] SimpleTooltipRemoteTrigger tooltipTrigger;

        [Header("Optional")]
        [SerializeField] GameObject amountParent;
        [SerializeField] TMP_Text amountCounter;

        void Start()
        {
            StartButtons();
            StartTooltip();
            PrepareForEvents();
            SetUpUpdate(SelfUpdate);
        }

        void StartTooltip()
        {
            tooltipTrigger.SetUp(GetTooltipDesc);
        }

        void StartButtons()
        {
            button.AddCallback(OnClick);
        }

        void PrepareForEvents()
        {
            WorldBlackboardService.CapitalUpgradeUnlocked
                .Subscribe(_ => VerifyButton())
                .AddTo(this);
        }

        void OnEnable()
        {
            if (!WorldServices.Loaded) return;
            VerifyButton();
        }

        void SelfUpdate()
        {
            SetUpAmount();
        }

        void OnClick()
        {
            // Passes the serialized flag so whoever opens the popup knows whether to animate it.
            BlackboardService.GoalsPopupRequested.OnNext(playShowAnim);
        }

        void VerifyButton()
        {
            button.interactable = MetaStateService.Perks.goalsEnabled;
            // The tooltip explains why the button is locked, so it is active only while the button
            // is not interactable.
            tooltipTrigger.enabled = !button.interactable;
        }

        void SetUpAmount()
        {
            // The counter is optional. amountParent is used unguarded past this point, so the two
            // must be assigned together.
            if (amountCounter == null) return;
            int amount = GoalsService.CountGoalsToCollect();
            // The badge stays hidden in Ironman mode even when goals are waiting.
            amountParent.SetActive(amount > 0 && !IsIronman);
            amountCounter.text = amount.ToString();
        }

        string GetTooltipDesc()
        {
            if (IsIronman) return GetText(Texts.IronmanLocked);
            return GetText("WorldUI_CapitalPanel_GoalsButton_LockedTooltip_Desc");
        }

        void EditorSetUp()
        {
            this.EnsureComponent(button, out button);
            EnsureComponent(amountParent, out amountParent, "Amount");
            this.EnsureComponent(amountCounter, out amountCounter, "Amount/Text");
            this.EnsureComponent(tooltipTrigger, out tooltipTrigger);
        }
    }
}
