/*
 * Configures one difficulty level: its presentation, rewards and score multipliers,
 * seasonal-effect budget and counts, blight rates, caps and ascension modifiers. GetDisplayName
 * shows a locked-in-demo text instead of the name when a controller is present, the build is a
 * demo, and the level isn't marked for the demo. Otherwise it falls back to the raw name, which
 * for ascension levels adds a one-based index.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model
{
    [CreateAssetMenu (menuName = "Rendania/Settings/Difficulty")]
    public class DifficultyModel : SO
    {
        public int index;
        public int ascensionIndex;
        public bool isAscension = true;
        public bool canBePicked = true;

        [Header ("Seals")] public int sealFramentsForWin;

        [Header ("Presentation")]
        [SerializeField]
        LocaText displayName;
        [SerializeField]
        LocaText description;
        public LocaText effectsMagnitude;
        public Sprite icon;

        public bool isInCustomGame;
        public bool isInDemo;

        [Header ("Rewards")] public float rewardsMultiplier;
        public float expMultiplier;
        public float scoreMultiplier;

        [Header ("Seasonal Effects")] public int difficultyBudget;
        public int positiveEffects;
        public int negativeEffects;
        public int minEffectCost;
        public int maxEffectCost;

        [Header ("Others")] public int preparationPointsPenalty;

        [Header ("Seal")] public SealModel inGameSeal;

        [Header ("Effects")] public AscensionModifierModel[] modifiers;

        [Header ("Blight")] public float blightFootprintRate = 1f;
        public float blightCorruptionRate = 1f;

        [Header ("Effects Caps")] public int maxWildcards = 1;

        public string GetDisplayName ()
        {
            // The Controller null check comes first because IsLockedByDemo reads Controller.Build
            // without checking it.
            if (SO.Controller != null && IsLockedByDemo ())
                return GetText (Texts.LockedInDemo);
            
            return GetRawDisplayName();
        }
        
        /// <summary>
        /// ascensionIndex is zero-based; an index of 2 shows as "&lt;name&gt; 3". Levels that
        /// aren't ascensions show only the localized name.
        /// </summary>
        public string GetRawDisplayName () => isAscension ? $"{displayName.Text} {ascensionIndex + 1}" : displayName.Text;

        public string GetDescription () => description.Text;

        public bool IsLockedByDemo () => SO.Controller.Build.isDemo && !isInDemo;

        public void AddOne ()
        {
            // Adds exactly 1 to each multiplier, so 1.5 becomes 2.5; scoreMultiplier is left as it
            // is.
            rewardsMultiplier++;
            expMultiplier++;
            SetAsDirty ();
        }
    }
}
