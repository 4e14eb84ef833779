/*
 * One purchasable effect reward in a pick list. It shows the effect's icon, amount text and cost,
 * and greys out and refuses clicks when off. It opens the shared effect tooltip on pointer enter
 * and closes it on exit or disable, and shownOnTooltip records which model it opened. Because
 * slots are reused, SetUp closes a tooltip still showing an earlier model. Clicks pass the stored
 * state to the caller's callback.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using UniRx;
using Rendania.Model;
using Rendania.Model.State;
using Rendania.View.HUD;
using Rendania.View.UI;
using Rendania.WorldMap;

namespace Rendania.View.Menu.Pick
{
    public class RewardPickSlot : WorldMB, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] Image icon;
        [SerializeField] TMP_Text costText;
        [SerializeField] TMP_Text amountText;
        [SerializeField] ButtonAdv button;
        [SerializeField] RectTransform textParent;
        
        ConditionPickState state;
        EffectModel model;
        Action<ConditionPickState> onClicked;
        /// <summary>
        /// The model this slot opened the shared tooltip for, or null when this slot has none open.
        /// </summary>
        EffectModel shownOnTooltip;

        void Start()
        {
            button.OnClick.Subscribe(_ => OnClick()).AddTo(this);
        }

        public void SetUp(ConditionPickState state, EffectModel model, bool isOn, bool canAfford, Action<ConditionPickState> onClicked)
        {
            this.state = state;
            this.model = model;
            this.onClicked = onClicked;
            
            SetUpIcon();
            SetUpCost(canAfford);
            SetUpText();
            SetUpButton(isOn);
            // Must follow SetUpText, because it reads the amount text that SetUpText just wrote.
            SetUpTextParent();
            
            SetAsLast();
            // Runs after model has been replaced. A tooltip open for the old effect is closed,
            // while one for the same model stays open.
            TryHidingTooltip();
            SetActive(true);
        }

        void SetUpText()
        {
            amountText.text = model.GetAmountText();
        }

        void SetUpButton(bool isOn)
        {
            button.CanInteract = isOn;
            icon.material = isOn ? null : Prefabs.UIGreyscaleMaterial;
        }
        
        void SetUpIcon()
        {
            icon.sprite = model.GetIcon();
        }

        void SetUpCost(bool canAfford)
        {
            costText.text = state.cost.ToString();
            costText.color = canAfford ? Colors.LightGreen : Colors.LightRed;
        }

        void OnClick()
        {
            onClicked.Invoke(state);
        }

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            ShowTooltip();
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            HideTooltip();
        }

        void TryHidingTooltip()
        {
            if(shownOnTooltip != null && shownOnTooltip != model)
                HideTooltip();
        }

        void ShowTooltip()
        {
            shownOnTooltip = model;
            // When no EffectTooltip is returned, only shownOnTooltip is set. The settings come
            // from a TooltipSettingsOverride on this object when one exists.
            GetTooltip()?.Show(RectTransform, GetTooltipSettings(), model);
        }

        void HideTooltip()
        {
            GetTooltip()?.Hide(RectTransform);
            shownOnTooltip = null;
        }

        EffectTooltip GetTooltip()
        {
            return MB.TooltipsService.Get<EffectTooltip>();
        }

        TooltipSettings GetTooltipSettings()
        {
            return GetComponent<TooltipSettingsOverride>()?.settings;
        }

        void OnDisable()
        {
            // Closes the tooltip only if this slot opened it, so disabling a slot leaves another
            // slot's tooltip alone.
            if(shownOnTooltip != null)
                HideTooltip();
        }

        void SetUpTextParent()
        {
            // The counter box is shown only when the amount text passes IsNotNone.
            textParent.SetActive(amountText.text.IsNotNone());
        }


        void EditorSetUp()
        {
            this.EnsureComponent(ref button);
            this.EnsureComponent(ref icon, "Icon");
            this.EnsureComponent(ref costText, "CostBadge/Text");
            this.EnsureComponent(ref textParent, "Counter");
            this.EnsureComponent(ref amountText, "Counter/Text");
        }
    }
}
