/*
 * Shows one modifier in the pick popup and decides whether it may be placed on the target field.
 * SetUp stores the modifier, the field and the popup's click handler, then sets the icon, name,
 * highlight and button interactability. A modifier is blocked when any field adjacent to the
 * target has a biome in its exclude list. It is also blocked when an existing world modifier
 * within cubic distance 2 is the same modifier or one it excludes. Hover tooltips use the same
 * check: blocked slots explain why, others show the effect.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UniRx;
using Rendania.Model;
using Rendania.View;
using Rendania.View.HUD;
using Rendania.View.UI;

namespace Rendania.WorldMap.UI.ModifierPick
{
    public class ModifierPickSlot : WorldMB, ISlot
    {
        [SerializeField] private Image icon;
        [SerializeField] private TMP_Text nameText;
        [SerializeField] private Button button;
        [SerializeField] private TooltipTrigger tooltipTrigger;
        [SerializeField] private UIHighlight highlight;
        [SerializeField] private TooltipSettingsOverride tooltipSettings;

        private ModifierModel model;
        private Vector3Int field;
        private Action<ModifierPickSlot> onClick;

        private void Start()
        {
            button.AddCallback(OnClick);
            tooltipTrigger.OnPointerEnter.Subscribe(ShowTooltip).AddTo(this);
            tooltipTrigger.OnPointerExit.Subscribe(HideTooltip).AddTo(this);
        }

        public void SetUp(ModifierModel model, Vector3Int field, bool isPicked, Action<ModifierPickSlot> onClick)
        {
            this.model = model;
            this.field = field;
            this.onClick = onClick;
            
            SetUpIcon();
            SetUpButton();
            SetUpTexts();
            SetUpHighlight(isPicked);
            SetActive(true);
        }

        private void SetUpIcon()
        {
            icon.sprite = model.effect.GetIcon();
        }

        private void SetUpTexts()
        {
            nameText.text = model.effect.DisplayName;
        }

        private void SetUpHighlight(bool isPicked)
        {
            // Forced from the popup's stored pick, so a picked modifier stays highlighted after a
            // search rebuild reuses the slots.
            highlight.SwitchForceHighlight(isPicked);
        }

        private void SetUpButton()
        {
            // Blocked modifiers get a non-interactable button, so only pickable ones can reach the
            // popup's click handler.
            button.interactable = CanBePicked();
        }

        private void OnClick()
        {
            onClick(this);
        }

        private void ShowTooltip()
        {
            // Recomputed on hover rather than cached, so the tooltip reflects the world state at
            // that moment.
            if (!CanBePicked())
            {
                TooltipsService.Get<SimpleTooltip>().Show(RectTransform, null, GetBlockedTooltipDesc(), tooltipSettings.settings);
            }
            else
            {
                TooltipsService.Get<EffectTooltip>()?.Show(RectTransform, tooltipSettings.settings, model.effect);
            }
        }

        private string GetBlockedTooltipDesc()
        {
            // When both reasons apply, the biome reason is shown.
            return GetText(IsBlockedByBiome()
                ? "WorldUI_ModifierPickPopup_BlockedByBiomeTooltip"
                : "WorldUI_ModifierPickPopup_BlockedByOtherModifiers");
        }

        private void HideTooltip()
        {
            if (!CanBePicked())
            {
                TooltipsService.Get<SimpleTooltip>().Hide(RectTransform);
            }
            else
            {
                TooltipsService.Get<EffectTooltip>()?.Hide(RectTransform);
            }
        }

        private bool CanBePicked()
        {
            return !IsBlockedByBiome() && !IsBlockedByOtherModifiers();
        }

        private bool IsBlockedByBiome()
        {
            return WorldMapService.GetField(field).AdjacentFields.Any(f => model.excludeNearBiomes.Contains(f.Biome));
        }

        private bool IsBlockedByOtherModifiers()
        {
            // Scans every world modifier on each call; this runs at SetUp and on every pointer
            // enter and exit.
            return MB.WorldStateService.Modifiers.Values.Any(IsModifierBlocking);
        }

        private bool IsModifierBlocking(WorldModifierState other)
        {
            // Entries whose model is none are ignored. For example, a modifier at cubic distance 2
            // from the field can block, while one at distance 3 cannot.
            return other.model.IsNotNone() && other.field.CubicDistanceTo(field) <= 2 &&
                   IsBlocking(MB.Settings.GetModifier(other.model));
        }

        private bool IsBlocking(ModifierModel other)
        {
            // Exclusion is checked one way: only this modifier's toExclude list is consulted, not
            // the other modifier's.
            return other == model || model.toExclude.Contains(other);
        }

        public ModifierModel GetModel() => model;

        public void Pick() => highlight.Highlight();

        public void Unpick() => highlight.Unhighlight();

        private void EditorSetUp()
        {
            this.EnsureComponent(tooltipTrigger, out tooltipTrigger);
            this.EnsureComponent(tooltipSettings, out tooltipSettings);
            this.EnsureComponent(highlight, out highlight);
            this.EnsureComponent(icon, out icon, "IconParent/Icon");
            this.EnsureComponent(nameText, out nameText, "Name/Text");
            this.EnsureComponent(button, out button, "Button");
        }
    }
}
