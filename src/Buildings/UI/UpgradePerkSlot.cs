/*
 * Shows one upgrade perk as an icon with an amount, a pick highlight, a completed marker and a
 * tooltip. Button and tooltip handlers are registered once in Start, while SetUp can be called
 * again to point the slot at another building and perk. Clicks then reach whichever callback was
 * stored last. The owner controls the slot's look through SetInteractable, SetDimmed,
 * SetCompleted, Pick and Unpick.
 */
#nullable enable
using System;
using Rendania.Model;
using Rendania.View;
using Rendania.View.HUD;
using Rendania.View.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI
{
    public class UpgradePerkSlot : GameMB, ISlot
    {
        [SerializeField] Image icon = null!;
        [SerializeField] TextPlate amountText = null!;
        [SerializeField] UIHighlight pickHighlight = null!;
        [SerializeField] Button button = null!;
        [SerializeField] GameObject completedMarker = null!;
        [SerializeField] TooltipTrigger trigger = null!;

        // state
        UpgradableBuilding building = null!;
        BuildingPerkModel model = null!;
        /// <summary>
        /// Index of this perk among its level's options. It is passed back to the building when
        /// upgrading.
        /// </summary>
        int upgradeIndex;

        // references
        Action<UpgradePerkSlot> clickCallback = null!;

        public int UpgradeIndex => upgradeIndex;

        void Start()
        {
            StartButton();
            StartTrigger();
        }

        void StartButton()
        {
            button.AddCallback(OnClick);
        }

        void StartTrigger()
        {
            trigger.AddCallbacks(ShowTooltip, HideTooltip);
        }

        public void SetUp(
            UpgradableBuilding building,
            BuildingPerkModel model,
            int upgradeIndex,
            Action<UpgradePerkSlot> clickCallback
        )
        {
            this.building = building;
            this.model = model;
            this.upgradeIndex = upgradeIndex;
            this.clickCallback = clickCallback;

            SetUpIcon();
            SetUpText();
            // Forced off so a reused slot does not keep the highlight of an earlier pick.
            SetUpHighlight();
            SetActive(true);
        }

        void SetUpIcon()
        {
            icon.sprite = model.GetIcon();
        }

        void SetUpText()
        {
            amountText.SetText(model.GetAmountText());
        }

        void SetUpHighlight()
        {
            pickHighlight.ForceUnhighlight();
        }

        public void SetInteractable(bool interactable)
        {
            button.interactable = interactable;
        }

        public void SetDimmed(bool dimmed)
        {
            // Null restores the image's default material, undoing the greyscale.
            icon.material = dimmed ? Prefabs.UIGreyscaleMaterial : null;
        }

        public void SetCompleted(bool isCompleted)
        {
            completedMarker.SetActive(isCompleted);
            // A completed perk hides its amount. Otherwise the amount from SetUpText is written
            // again.
            amountText.SetText(isCompleted ? null : model.GetAmountText());
        }

        void OnClick() => clickCallback(this);

        public void Pick() => pickHighlight.Highlight();

        public void Unpick() => pickHighlight.Unhighlight();

        void ShowTooltip()
        {
            var ref_ = TooltipsService.Get<ModelTooltip>();
            // The description is built for the current building, so it can reflect that building's
            // state.
            ref_.Show(RectTransform, model.DisplayName, model.GetDescription(building), model.GetIcon());
            ref_.ShowFootnote(model.GetTooltipFootnote());
        }

        void HideTooltip()
        {
            // The null check lets hiding run even when no model tooltip is available.
            TooltipsService.Get<ModelTooltip>()?.Hide(RectTransform);
        }

        protected virtual void EditorSetUp()
        {
            this.EnsureComponent(out button);
            this.EnsureComponent(out trigger);
            this.EnsureComponent(out pickHighlight, "Highlight");
            EnsureComponent(out completedMarker, "CompletedMarker");
            this.EnsureComponent(out icon, "Icon");
            this.EnsureComponent(out amountText, "Counter");
        }
    }
}
