/*
 * Describes a seasonal effect of the Conditional type as an editor asset. It holds presentation
 * text and icon, a cost and hostility level, the season it belongs to, the affected races, a
 * villager perk and a list of need-category conditions. The members of ISeasonalEffectModel and
 * IPreviewableModel only read these fields back. Only AddWorkplace changes the asset: it fills
 * races from the editor settings and marks the asset dirty.
 */
using System;
using System.Linq;
using Rendania.Buildings;
using Rendania.Characters;
using Rendania.Characters.Villagers;
using Rendania.MapEditor;
using UnityEngine;

namespace Rendania.Model
{
    [CreateAssetMenu (menuName = "Rendania/Conditional Need Effect")]
    public class ConditionalSeasonalEffectModel : SO, ISeasonalEffectModel, IPreviewableModel
    {
        public bool isPositive;
        public bool applyWhenAllCondtionsMet;
        public bool isInCustomMode = true;
        public Sprite icon;
        public int difficultyCost;
        public LabelModel costLabel;
        public int hostilityLevel;
        public Season season;

        public LocaText displayName;
        public LocaText description;
        public LocaText statusText;

        public RaceModel[] races;
        public VillagerPerkModel villagerEffect;

        public NeedCategoryCondition[] conditions;

        public SeasonEffectType Type => SeasonEffectType.Conditional;

        /// <summary>
        /// True only when there are no conditions at all (null or empty array) and a villager perk
        /// is still assigned.
        /// </summary>
        bool AreConditionsEmpty => (conditions == null || conditions.Length == 0) && villagerEffect != null;

        public bool IsPositive => isPositive;
        public bool IsInCustomMode => isInCustomMode;
        public Sprite Icon => icon;
        public int HostilityLevel => hostilityLevel;

        public string DisplayName => displayName.Text;

        public string Description => description.Text;

        public Season Season => season;

        public void AddWorkplace ()
        {
            // Replaces any existing races with every race from the editor settings, then marks the
            // asset dirty so the change is saved.
            races = Settings.LoadEditorSettings (false).Races.ToArray ();
            SetAsDirty ();
        }
    }

    /// <summary>
    /// One condition pairs a need category with an integer amount.
    /// </summary>
    [Serializable]
    public class NeedCategoryCondition
    {
        public NeedCategoryModel category;
        public int amount;
    }
}
