/*
 * Base asset for every effect. It supplies display name, description, icon and color, and
 * subclasses provide the actual behaviour through OnApply, OnRemove and the abstract members.
 * Apply and Remove first register or drop the effect as a perk with the perks service, keyed by
 * Name, when IsPerk is set, and then call the subclass hook. ConsumeAsNonPerk runs only the hook.
 * CanBeDrawn joins the unlock, draw-limit, blocking and fitness checks that decide whether tables
 * may offer the effect. CompareTo sorts effects by rarity, positivity, frame mode and then name.
 */
using System;
using System.Linq;
using Rendania.Buildings;
using Rendania.Model.Effects;
using UnityEngine;

namespace Rendania.Model
{
    public abstract class EffectModel : SO, IPreviewableModel, ITextArgSource, IComparable<EffectModel>
    {
        [Space (20)]
        public bool formatDescription = true;
        [AllowedNull] public Sprite overrideIcon;
        [SerializeField] LocaText displayName;

        public LabelModel label;
        public bool hasSuffix;

        [SerializeField] LocaText suffix;
        [SerializeField] protected LocaText description;
        [AllowedNull] public Sprite overrideFrame;
        [Space (20)] public EffectRarity rarity;

        public int tradingBuyValue;

        public bool forcePerkChecks;
        public bool isEthereal;
        public int drawLimit;
        public bool forceHideOnHUD;
        public bool forceShowInEditorPreview;
        public bool forceHideInEditorPreview;
        [SerializeField] bool isPositive;
        public bool frameColorByPositive;
        public ModelTag[] usabilityTags;

        public EffectModel[] blockedBy;

        protected const string CategoryMain = "Main";
        protected const string CategoryDescription = "Description";
        protected const string CategoryPerk = "Perk";
        protected const string CategoryEffect = "Effect";

        public abstract bool IsPerk { get; }

        public abstract string GetAmountText ();

        protected abstract Sprite GetDefaultIcon ();

        protected abstract Color GetTypeColor ();

        public abstract bool HasImpactOn (BuildingModel building);

        protected abstract void OnApply (EffectContextType contextType, int contextId);

        string DescriptionPreview => GetDescriptionPreview ();

        public string Description => GetFullDescription ();

        /// <summary>
        /// Effects of Mythic rarity or higher get the localized altar suffix appended to their
        /// name.
        /// </summary>
        public string DisplayName => rarity >= EffectRarity.Mythic
            ? $"{displayName.Text} {GetText ("Effect_AltarSuffix")}"
            : displayName.Text;

        public string DisplayNameKey => displayName.key;

        protected virtual string FormatedDescription => description.Text;

        protected virtual string GetDescriptionInfo => "No dynamic arguments";

        protected virtual bool DescriptionVisable => true;

        public virtual bool CanInteract => false;

        public virtual bool HasStoredAmount => false;

        public virtual int GetStoredAmount => 0;

        public virtual bool IsPositive => isPositive;

        public virtual void Interact ()
        {
        }

        public virtual void PreviewStart (EffectContextType contextType, int contextId)
        {
        }

        public virtual void PreviewEnd (EffectContextType contextType, int contextId)
        {
        }

        Sprite IPreviewableModel.Icon => GetIcon ();

        /// <summary>
        /// Reading gives the asset name; assigning renames the asset through Rename.
        /// </summary>
        protected string NewName
        {
            get => Name;
            set => Rename (value);
        }

        /// <summary>
        /// When hasSuffix is set, the localized suffix follows the description after a space.
        /// </summary>
        string GetFullDescription ()
        {
            if (hasSuffix)
                return $"{GetRawDescription ()} {suffix.Text}";
            return GetRawDescription ();
        }

        /// <summary>
        /// With formatDescription off, the localized text is used unformatted; otherwise the
        /// subclass's FormatedDescription is used.
        /// </summary>
        string GetRawDescription () => !formatDescription ? description.Text : FormatedDescription;

        /// <summary>
        /// An assigned override icon wins over the subclass default.
        /// </summary>
        public Sprite GetIcon () => overrideIcon != null ? overrideIcon : GetDefaultIcon ();

        public void Apply (EffectContextType contextType = EffectContextType.None, int contextId = 0)
        {
            if (DebugModes.DeepLogs)
                Log.Info($"[E] Apply: {Name}");
            // A perk is registered before OnApply runs, so the perk is already present while the
            // subclass applies its effect.
            if (IsPerk)
                AddAsPerk ();
            OnApply (contextType, contextId);
        }

        public void Remove (EffectContextType contextType = EffectContextType.None, int contextId = 0)
        {
            if (DebugModes.DeepLogs)
                Log.Info($"[E] Remove: {Name}");
            // Mirrors Apply: the perk entry is removed before the subclass hook runs.
            if (IsPerk)
                RemoveFromPerks ();
            OnRemove (contextType, contextId);
        }

        protected virtual void OnRemove (EffectContextType contextType, int contextId)
        {
        }

        public virtual string GetRawAmountText () => null;

        /// <summary>
        /// Runs the effect's work without registering it as a perk, so it adds no stacks and leaves
        /// nothing for Remove to take away.
        /// </summary>
        public void ConsumeAsNonPerk (EffectContextType contextType = EffectContextType.None, int contextId = 0)
        {
            OnApply (contextType, contextId);
        }

        void AddAsPerk () => SO.PerksService.AddPerk (Name, forceHideOnHUD);

        void RemoveFromPerks () => SO.PerksService.RemovePerk (Name);

        public virtual float GetFloatAmount () => 0;

        public virtual int GetIntAmount () => 0;

        public virtual string GetDescriptionArgument (int index) => null;

        public virtual string GetTooltipFootnote () => null;

        public virtual bool CanBeDrawn ()
        {
            // Checks run in order and stop at the first failure, so IsUnlocked is always consulted
            // first.
            return IsUnlocked () && !ReachedLimit () && !IsBlockedByExistingEffects() && Fits ();
        }

        bool IsBlockedByExistingEffects()
        {
            // Outside an active game, or before the effects service has loaded, blocking is not
            // checked and the effect counts as not blocked.
            if (!IsGameActive || !SO.EffectsService.Loaded)
                return false;
            
            // Only perks can be blocked; any listed effect that the player already holds as a perk
            // blocks drawing this one.
            return IsPerk && blockedBy.Any (SO.PerksService.HasPerk);
        }

        protected bool ReachedLimit ()
        {
            if (!IsGameActive || !SO.EffectsService.Loaded)
                return false;
            
            // A drawLimit of 0 or less means no limit. With drawLimit 2 and 2 stacks already held,
            // the limit is reached.
            return IsPerk && drawLimit > 0 && SO.PerksService.GetStacks (Name) >= drawLimit;
        }

        protected virtual bool Fits ()
        {
            // Outside a running game every effect fits, so CanBeDrawn then depends on unlocking
            // alone.
            if (!IsGameActive || !SO.EffectsService.Loaded)
                return true;

            return SO.FitnessService.Fits (this);
        }

        public virtual bool IsUnlocked () => SO.MetaConditionsService.IsUnlocked (this);

        string GetDescriptionPreview ()
        {
            // Any exception thrown while building the description is swallowed, and a placeholder
            // is shown instead.
            try
            {
                return Description;
            }
            catch
            {
                return "- fill missing elements -";
            }
        }

        protected Color GetDefaultColor() => IsPositive ? SO.Settings.RewardColorCommonPositive : SO.Settings.RewardColorCommonNegative;

        /// <summary>
        /// Only a strictly positive amount gets the positive color; 0 and negatives get the
        /// negative one. reversed swaps the two, so 5 with reversed set gets the negative color.
        /// </summary>
        protected Color GetAmountColor (float amount, bool reversed = false)
        {
            if (amount > 0f)
                return reversed ? SO.Settings.RewardColorCommonNegative : SO.Settings.RewardColorCommonPositive;

            return reversed ? SO.Settings.RewardColorCommonPositive : SO.Settings.RewardColorCommonNegative;
        }

        public Color GetColor ()
        {
            // Checked in this order: positivity-based framing, then the rarity color, then the
            // subclass type color when rarity is None.
            if (frameColorByPositive)
                return IsPositive ? SO.Settings.RewardColorCommonPositive : SO.Settings.RewardColorCommonNegative;
            return rarity != EffectRarity.None ? GetColorFor (rarity) : GetTypeColor ();
        }

        Color GetColorFor (EffectRarity rarity)
        {
            switch (rarity)
            {
                case EffectRarity.Uncommon: return SO.Prefabs.uncommonColor;
                case EffectRarity.Rare: return SO.Prefabs.rareColor;
                case EffectRarity.Epic: return SO.Prefabs.epicColor;
                case EffectRarity.Legendary: return SO.Prefabs.legendaryColor;
                case EffectRarity.Mythic: return SO.Prefabs.mythicColor;
                // Common and any rarity not listed fall back to the common color.
                default: return SO.Prefabs.commonColor;
            }
        }

        protected bool IsSupportedContext (EffectContextType value, EffectContextType allowed)
        {
            // A mismatch is logged as an error and reported as false; it doesn't throw.
            if (allowed != value)
            {
                Log.Error ($"{this} encountered context error! Expected context {allowed} but received {value}!");
                return false;
            }

            return true;
        }

        bool HasPerkChecks () => IsPerk || forcePerkChecks;

        public int CompareTo (EffectModel other)
        {
            // Same instance compares as equal; otherwise rarity ascends first.
            if (other == this)
                return 0;

            if (other.rarity != rarity)
                return rarity.CompareTo (other.rarity);

            // Within the same rarity, a positive effect sorts after a negative one.
            if (other.IsPositive != IsPositive)
                return isPositive ? 1 : -1;

            // Then effects framed by positivity sort after the others, and ties fall to
            // display-name order.
            if (other.frameColorByPositive != frameColorByPositive)
                return frameColorByPositive ? 1 : -1;

            return DisplayName.CompareTo (other.DisplayName);
        }

        string ITextArgSource.GetDescription () => Description;

        string ITextArgSource.GetDynamicText (int index) => GetDescriptionArgument (index);
    }
}
