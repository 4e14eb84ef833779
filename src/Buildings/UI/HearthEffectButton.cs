/*
 * One sacrifice recipe control for the hearth, made of two icons, a level picker and a good
 * tooltip shown on hover. SetUp binds the hearth and recipe, sets the icons, and sets up the
 * picker with the current level and the maximum level. OnValueChanged receives the picker's
 * changes: it switches the effect off at 0, on at level 1 when it was disabled, or otherwise sets
 * the level directly. Update polls every frame to grey out the icons of a disabled effect and to
 * keep the picker's value and interactivity in line with goods availability. When the effects
 * service reports changed sacrifice stacks, SetUp reruns one frame later.
 */
using System;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Rendania.View.HUD;
using Rendania.Model;

namespace Rendania.Buildings.UI
{
    public class HearthEffectButton : GameMB, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] Image goodIcon;
        [SerializeField] Image effectIcon;
        [SerializeField] NumberPicker picker;
        [SerializeField] TooltipSettingsOverride tooltipSettings;

        Hearth hearth;
        /// <summary>
        /// Records whether this button opened the tooltip, so disabling the button hides only a
        /// tooltip it showed.
        /// </summary>
        bool showingTooltip = false;

        HearthSacrificeRecipe recipe;



        void Start()
        {
            CallWhenGameReady(PrepareForEvents);
        }

        void PrepareForEvents()
        {
            // DelayFrame(1) defers each notification by one frame, and AddTo(this) ends the
            // subscription together with this component.
            GameMB.EffectsService.OnSacrificeStacksChanged.WhenActive(this).DelayFrame(1).Subscribe(OnStacksChanged).AddTo(this);
        }

        public void SetUp(Hearth hearth, HearthSacrificeRecipe recip)
        {
            this.hearth = hearth;
            recipe = recip;
            SetUpIcon();
            SetUpPicker();
            SetActive(true);
        }

        void SetUpPicker() => picker.SetUp(hearth.GetEffectLevel(recipe), hearth.GetMaxLevelFor(recipe), OnValueChanged);

        void OnValueChanged(int newValue)
        {
            // Zero switches the effect off no matter what the current level is.
            if (newValue == 0)
            {
                DisableEffect();
                return;
            }

            // Coming from a disabled state, the picker is expected to step up to exactly 1. The
            // enable path sets level 1, plays the start sound and greys or ungreys the icons.
            if (!hearth.IsSacrificeEffectEnabled(recipe))
            {
                Assert.IsTrue(newValue == 1);
                EnableEffect();
                return;
            }

            // For an effect that is already enabled, only the level changes; the icons are
            // refreshed by the next Update.
            hearth.SetSacrificeEffectLevel(recipe, newValue);
        }


        void Update()
        {
            // The recipe is null until SetUp runs, so Update does nothing before then.
            if (recipe == null)
                return;

            UpdateIcon();
            UpdatePicker();
        }

        void DisableEffect()
        {
            hearth.SetSacrificeEffectLevel(recipe, 0);
            MB.SoundsManager.PlayButtonSound();
            UpdateIcon();
        }

        void EnableEffect()
        {
            hearth.SetSacrificeEffectLevel(recipe, 1);
            MB.SoundsManager.PlaySoundEffect(MB.Sounds.BuildingFireButtonStart);
            UpdateIcon();
        }

        void SetUpIcon()
        {
            effectIcon.sprite = recipe.effect.GetIcon();
            goodIcon.sprite = recipe.goodPerMin.good.icon;
            UpdateIcon();
        }

        void UpdateIcon()
        {
            // An enabled effect uses the default material (null); a disabled one uses the
            // greyscale UI material.
            effectIcon.material = hearth.IsSacrificeEffectEnabled(recipe)
           ? null
           : MB.Prefabs.UIGreyscaleMaterial;
            goodIcon.material = hearth.IsSacrificeEffectEnabled(recipe)
                   ? null
                   : MB.Prefabs.UIGreyscaleMaterial;
        }

        void UpdatePicker()
        {
            // Both parameters receive the same goods check.
            picker.SetInteractable(hearth.HaveGoodsFor(recipe), hearth.HaveGoodsFor(recipe));
            picker.UpdateValue(hearth.GetEffectLevel(recipe));
        }

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            ShowTooltip();
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            HideTooltip();
        }

        void ShowTooltip()
        {
            showingTooltip = true;

            var tooltip = GetTooltip();
            tooltip.Show(RectTransform, tooltipSettings.settings, recipe.goodPerMin.good);
            tooltip.SetName(recipe.name.Text);
            tooltip.SetDesc(GetRecipeDesc());
        }

        string GetRecipeDesc() => hearth.model.GetSacrificeRecipeDesc(recipe, GameMB.EffectsService.GetHearthSacraficeRate());

        void HideTooltip()
        {
            // The null-conditional call skips the hide when the tooltips service returns no
            // tooltip.
            GetTooltip()?.Hide(RectTransform);
            showingTooltip = false;
        }

        GoodTooltip GetTooltip() => MB.TooltipsService.Get<GoodTooltip>();

        void TryHidingTooltip()
        {
            if (showingTooltip)
            {
                HideTooltip();
            }
        }

        void OnStacksChanged()
        {
            // Rerunning SetUp refreshes the icons and the picker's maximum level, and also
            // reactivates the object.
            SetUp(hearth, recipe);
        }

        void OnDisable()
        {
            // Hides the tooltip when the button is disabled, so the tooltip does not stay on
            // screen after the button goes away.
            TryHidingTooltip();
        }

        void EditorSetUp()
        {
            this.EnsureComponent(tooltipSettings, out tooltipSettings);
            this.EnsureComponent(goodIcon, out goodIcon, "GoodIcon");
            this.EnsureComponent(effectIcon, out effectIcon, "Mask/EffectIcon");
            this.EnsureComponent(picker, out picker, "LevelPicker");
        }


    }
}
