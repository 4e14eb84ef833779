/*
 * Shows one selectable trade town as a name, a biome icon and a toggle, with a city tooltip on
 * hover. The owning panel passes the town, its picked flag, a click callback and an interactable
 * predicate into SetUp. Clicks are forwarded to the callback, and the panel's list holds the
 * picked state. Each frame the slot asks the predicate whether it may still be clicked, then greys
 * its label and switches its button to match. A town with a faction shows that faction's
 * trade-town name; any other town shows its field's display name.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;
using Rendania.View;
using Rendania.View.UI;
using Rendania.Model.State.CustomGames;
using Rendania.WorldMap.Model;

namespace Rendania.WorldMap.UI.CustomGames
{
    public class CustomGameTradeTownSlot : MB
    {
        [SerializeField] private ToggleButton toggle;
        [SerializeField] private Image icon;
        [SerializeField] private TMP_Text label;
        [SerializeField] private TooltipTrigger trigger;
        [SerializeField] private TooltipSettingsOverride tooltipSettings;

        [Header("Settings")]
        [SerializeField] private Color defaultColor;
        [SerializeField] private Color lockedColor;


        /// <summary>
        /// These fields are set by SetUp. Update calls interactableFunc every frame, so SetUp has
        /// to run before the slot is active; SetUp itself activates the slot last.
        /// </summary>
        CustomGameTradeTownData town;
        Action<CustomGameTradeTownData> clickCallback;
        Func<CustomGameTradeTownData, bool> interactableFunc;


        private void Start()
        {
            trigger.OnPointerEnter.Subscribe(_ => OnPointerEnter()).AddTo(this);
            trigger.OnPointerExit.Subscribe(_ => OnPointerExit()).AddTo(this);
        }


        public void SetUp(
            CustomGameTradeTownData town,
            bool isPicked,
            Action<CustomGameTradeTownData> clickCallback,
            Func<CustomGameTradeTownData, bool> interactableFunc
        )
        {
            this.town = town;
            this.clickCallback = clickCallback;
            this.interactableFunc = interactableFunc;

            SetUpName();
            SetUpIcon();
            SetUpToggle(isPicked);

            SetActive(true);
        }

        private void SetUpName()
        {
            label.text = GetDisplayName();
        }

        private string GetDisplayName()
        {
            // Faction entries are created by the panel at the zero field position, so their name
            // comes from the faction and not from a field.
            if (!town.faction.IsNone())
                return GetFaction().tradeTownName.Text;
            return WorldStateService.GetDisplayNameFor(town.field);
        }

        private void SetUpIcon()
        {
            icon.sprite = GetBiome().icon;
        }

        private void SetUpToggle(bool isPicked)
        {
            toggle.SetUp(isPicked, OnClicked);
        }

        private void Update()
        {
            // Because this is polled every frame, slots lock as soon as the panel's picked count
            // reaches its limit and unlock when a pick is removed, without the panel pushing any
            // updates.
            SetInteractable(interactableFunc(town));
        }

        private void SetInteractable(bool isInteractable)
        {
            toggle.SwitchButton(isInteractable);
            label.color = isInteractable ? defaultColor : lockedColor;
        }


        /// <summary>
        /// isOn is ignored. The callback flips the town's membership in the panel's picked list on
        /// its own terms.
        /// </summary>
        private void OnClicked(bool isOn)
        {
            clickCallback(town);
        }

        private void OnPointerEnter()
        {
            TooltipsService
                .Get<WorldFieldCityTooltip>()
                .Show(RectTransform, GetDisplayName(), GetBiome(), tooltipSettings.settings);
        }

        private void OnPointerExit()
        {
            TooltipsService
            .Get<WorldFieldCityTooltip>()
            .Hide(RectTransform);
        }

        private FactionModel GetFaction() => Settings.GetFaction(town.faction);

        /// <summary>
        /// The field state is looked up by position to find its biome; for faction entries that
        /// position is zero.
        /// </summary>
        private BiomeModel GetBiome()
        {
            return Settings.GetBiome(WorldStateService.GetField(town.field).biome);
        }

        #region Editor

        private void EditorSetUp()
        {
            this.EnsureComponent(toggle, out toggle);
            this.EnsureComponent(trigger, out trigger);
            this.EnsureComponent(tooltipSettings, out tooltipSettings);
            this.EnsureComponent(label, out label, "Name");
            this.EnsureComponent(icon, out icon, "IconParent/Icon");
        }

        #endregion
    }
}
