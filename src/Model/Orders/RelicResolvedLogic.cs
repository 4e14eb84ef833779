/*
 * Tracks an order objective that counts resolved relics, filtered by a glade-event flag, a minimum
 * danger level and, optionally, one relic label. The icon, name, description and objective text
 * come from per-danger-level entries in Config, unless a label is set and the matching override is
 * filled. Progress lives in ObjectiveState.amount, and only RelicResolved increments it. InitState
 * leaves it untouched, so counting starts from whatever the state already holds.
 */
using System;
using Rendania.Buildings;
using Rendania.Services;
using UnityEngine;
using static Rendania.Services.Serviceable;

namespace Rendania.Model.Orders
{
    [Serializable]
    public class RelicResolvedLogic : OrderLogic
    {
        /// <summary>
        /// Target count; the order completes once state.amount reaches or passes it.
        /// </summary>
        [Range(1, 10)] public int amount;
        public DangerLevel minDangerLevel;
        /// <summary>
        /// When null, relics with any label count and none of the override fields are ever used.
        /// </summary>
        [AllowedNull] public LabelModel relicLabel;
        [AllowedNull] public Sprite overrideIcon;
        [AllowedNull] public LocaText overrideDisplayName;
        [AllowedNull] public LocaText overrideDescription;
        [AllowedNull] public LocaText overrideObjectiveText;
        
        public override OrderLogicType Type 
            => OrderLogicType.RelicResolved;

        public override bool Timed
            => false;

        public override Sprite Icon
            => GetIcon();

        public override Sprite TypeIcon
            => null;

        public override string DisplayName
            => GetDisplayName();

        public override string Description
            => GetDescription();


        /// <summary>
        /// The override icon wins only when a label is set. Otherwise Forbidden and Dangerous get
        /// their own Config icons and every other level falls through to the plain one. Config is
        /// null-checked here, so a missing Config yields a null sprite.
        /// </summary>
        private Sprite GetIcon()
        {
            if (relicLabel != null && overrideIcon != null)
            {
                return overrideIcon;
            }

            if (minDangerLevel == DangerLevel.Forbidden)
            {
                return Config?.forbidenRelicResolvedIcon;
            }

            if (minDangerLevel == DangerLevel.Dangerous)
            {
                return Config?.dangerousRelicResolvedIcon;
            }
            
            return Config?.relicResolvedIcon;
        }

        private string GetDisplayName()
        {
            // Each override is checked on its own, so a label with only an icon override still
            // shows the danger-based name from Config.
            if (relicLabel != null && overrideDisplayName.IsNotNone())
            {
                return overrideDisplayName.Text;
            }
            
            if (minDangerLevel == DangerLevel.Forbidden)
            {
                return Config?.forbidenRelicResolvedName.Text;
            }

            if (minDangerLevel == DangerLevel.Dangerous)
            {
                return Config?.dangerousRelicResolvedName.Text;
            }

            return Config?.relicResolvedName.Text;
        }

        private string GetDescription()
        {
            if (relicLabel != null && overrideDescription.IsNotNone())
            {
                // The target count is passed as the argument of the localized description
                // template.
                return GetText(overrideDescription.key, amount);
            }
            
            if (minDangerLevel == DangerLevel.Forbidden)
            {
                return GetText(Config.forbidenRelicResolvedLogicDesc.key, amount);
            }

            if (minDangerLevel == DangerLevel.Dangerous)
            {
                return GetText(Config.dangerousRelicResolvedLogicDesc.key, amount);
            }

            return GetText(Config.relicResolvedLogicDesc.key, amount);
        }

        public override string GetObjectiveText(ObjectiveState state)
        {
            if (relicLabel != null && overrideObjectiveText.IsNotNone())
            {
                // Objective text fills the template with the current-versus-target range text, for
                // example progress 1 out of 3.
                return GetText(overrideObjectiveText.key, GetAmountText(state));
            }
            
            if (minDangerLevel == DangerLevel.Forbidden)
            {
                return GetText(Config.forbidenRelicResolvedObjective.key, GetAmountText(state));
            }

            if (minDangerLevel == DangerLevel.Dangerous)
            {
                return GetText(Config.dangerousRelicResolvedObjective.key, GetAmountText(state));
            }

            return GetText(Config.relicResolvedObjective.key, GetAmountText(state));
        }

        public override string GetAmountText()
        {
            return amount.ToString();
        }

        public override string GetAmountText(ObjectiveState state)
        {
            return RichTextService.GetRichRangeText(state.amount, amount);
        }

        public override void InitState(ObjectiveState state)
        {
        }

        public override bool IsCompleted(ObjectiveState state)
        {
            return state.amount >= amount;
        }

        public override void Complete()
        {
        }

        /// <summary>
        /// Call once per resolved relic; progress grows by one only if all three guards below pass.
        /// </summary>
        public void RelicResolved(ObjectiveState state, Relic relic)
        {
            if (!relic.model.isGladeEvent)
            {
                return;
            }

            if (!IsMachingDanger(relic))
            {
                return;
            }

            // Compared against the relic model's label, so with relicLabel set only relics of that
            // exact label count.
            if (relicLabel != null && relicLabel != relic.model.label)
            {
                return;
            }
            
            state.amount++;
        }

        /// <summary>
        /// Uses enum ordering: any relic whose dangerLevel value is at or above minDangerLevel
        /// matches, not only an exact match.
        /// </summary>
        private bool IsMachingDanger(Relic relic)
        {
            return relic.model.dangerLevel >= minDangerLevel;
        }

        public override bool CanBePicked()
        {
            return true;
        }

        private bool HasLabel()
        {
            return relicLabel != null;
        }
    }
}
