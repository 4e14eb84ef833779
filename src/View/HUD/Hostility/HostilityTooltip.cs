/*
 * Fills and shows a tooltip describing hostility: the current level, points toward the next level
 * on a bar, the multiplier, one slot per active source, and a resolve effect scaled by level. Show
 * populates every part from the live hostility state and the biome's hostility config, then
 * animates in at the target. The content rect is resized to the number of source slots used.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Model.State;
using Rendania.Services;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD.Hostility
{
    public class HostilityTooltip : Tooltip
    {
        [SerializeField] TMP_Text header;
        [SerializeField] TMP_Text levelCounter;
        [SerializeField] TMP_Text barCounter;
        [SerializeField] Slider bar;
        [SerializeField] TMP_Text multiplierText;
        [SerializeField] List<HostilitySourceSlot> slots;
        [Header("Manual Settings")]
        [SerializeField] float baseHeightDelta = 150;
        [SerializeField] Image resolveEffectIcon;
        [SerializeField] TMP_Text resolveEffectName;
        [SerializeField] TMP_Text resolveEffectDesc;
        [SerializeField] RectTransform toResize;

        /// <summary>
        /// Both properties read live on each access, so every Show reflects the latest state.
        /// </summary>
        private HostilityState State => GameMB.StateService.Hostility;
        private BiomeHostilityConfig Config => GameMB.Biome.hostility;

        public void Show(RectTransform target)
        {
            SetUpHeader();
            SetUpSlots();
            SetUpResolveEffect();
            AnimateShow(target);
        }

        void SetUpHeader()
        {
            header.text = GetText("GameUI_HostilityHUD_Hostility", State.level);
            levelCounter.text = State.level.ToString();
            // The counter and the bar share one maximum, the points needed for the next level; for
            // example, 7 of 20 fills the bar to 35%.
            barCounter.text = $"{State.points}/{GameMB.HostilityService.GetPointsForNextLevel()}";
            bar.maxValue = GameMB.HostilityService.GetPointsForNextLevel();
            bar.value = State.points;
            multiplierText.text = GetText("GameUI_HostilityHUD_MultiplierHeader", GetHostilityMultiplier());
        }

        void SetUpSlots()
        {
            var index = 0;
            // Iterating in config order keeps the slot order stable; sources with no entry in the
            // state's dictionary are skipped.
            foreach (var source in Config.sources)
            {
                if (!State.sources.ContainsKey(source.source)) continue;
                GetOrCreate(slots, index++).SetUp(source.source, State.sources[source.source]);
            }
            // The height is set from the filled count before unused slots are hidden.
            SetUpHeight(index);
            HideRest(slots, index);
        }

        /// <summary>
        /// The bottom offset shrinks by one slot height per active slot: with a base of 150 and
        /// slots 40 high, three sources give 30. The first slot supplies the height, so the list
        /// must hold at least one slot.
        /// </summary>
        void SetUpHeight(int activeSlots) { toResize.SetBottom(baseHeightDelta - (activeSlots * slots.First().GetRectTransform().sizeDelta.y)); }

        void SetUpResolveEffect()
        {
            resolveEffectIcon.sprite = Config.resolveEffect.icon;
            resolveEffectName.text = GetText(Config.resolveEffectFormatedName.key, State.level);
            // The description value is resolve times level; for example, 2 resolve at level 3
            // shows 6.
            resolveEffectDesc.text = GetText(Config.resolveEffectFormatedDescription.key, Config.resolveEffect.resolve * State.level);
        }
        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(header, out header, "Content/Header/Header");
            this.EnsureComponent(levelCounter, out levelCounter, "Content/Header/Counter");
            this.EnsureComponent(barCounter, out barCounter, "Content/Header/Bar/ProgressText");
            this.EnsureComponent(bar, out bar, "Content/Header/Bar");
            this.EnsureComponent(multiplierText, out multiplierText, "Content/Multiplier");
            this.EnsureArray(slots, out slots);
            this.EnsureComponent(resolveEffectIcon, out resolveEffectIcon, "Content/Effect/IconParent/Icon");
            this.EnsureComponent(resolveEffectName, out resolveEffectName, "Content/Effect/Name");
            this.EnsureComponent(resolveEffectDesc, out resolveEffectDesc, "Content/Effect/Desc");
            this.EnsureComponent(toResize, out toResize, "Content");
        }
        float GetHostilityMultiplier() => GameMB.HostilityService.GetMultiplier();
    }
}
