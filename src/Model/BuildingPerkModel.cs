/*
 * Base for every building perk asset. Callers go through Apply and Remove, which optionally log
 * and then dispatch to the subclass's OnApply and OnRemove. They get text through GetDescription,
 * which picks raw or formatted text and adds an optional suffix. Subclasses override IsPositive,
 * the amount texts and the formatting hooks; the defaults here give no amount, no footnote and a
 * perk that can always be bought.
 */
using JetBrains.Annotations;
using Service.Debug;
using UnityEngine;
using Rendania.Buildings;

namespace Rendania.Model
{
    public abstract class BuildingPerkModel : SO, IPreviewableModel
    {
        protected const string CategoryMain = "Main";
        protected const string CategoryDescription = "Description";
        protected const string CategoryEffect = "Effect";

        [Space(20)] public bool formatDescription = true;
        [AllowedNull] public Sprite icon;

        [SerializeField] private LocaText displayName;
        public bool hasSuffix;
        [SerializeField] private LocaText suffix;

        [SerializeField] protected LocaText description;

        public abstract bool IsPositive { get; }

        public abstract string GetAmountText();

        protected abstract void OnApply(Building building);
        protected abstract void OnRemove(Building building);

        private string DescriptionPreview => GetDescriptionPreview();
        public string DisplayName => displayName.Text;
        public string DisplayNameKey => displayName.key;
        protected virtual string GetDescriptionInfo => "No dynamic arguments";
        protected virtual bool DescriptionVisable => true;
        /// <summary>
        /// Subclasses that can only format with a concrete building set this; GetRawDescription
        /// then falls back to the unformatted text when it is given null.
        /// </summary>
        protected virtual bool RequiresDescriptionContext => false;

        public virtual void PreviewStart(Building building)
        {
        }

        public virtual void PreviewEnd(Building building)
        {
        }

        Sprite IPreviewableModel.Icon => GetIcon();

        protected string NewName
        {
            get => Name;
            set => Rename(value);
        }

        /// <summary>
        /// Example: a raw description "Faster work" with suffix text "(stacks)" gives "Faster work
        /// (stacks)"; with hasSuffix false the suffix is ignored.
        /// </summary>
        public string GetDescription(Building building)
        {
            return hasSuffix
                ? GetRawDescription(building) + " " + suffix.Text
                : GetRawDescription(building);
        }

        private string GetRawDescription(Building building)
        {
            // Three cases: with formatting off, the localized text is returned. With formatting on
            // and either no context needed or a building given, GetFormatedDescription is called.
            // With formatting on, context needed and a null building, the plain text is returned.
            return !formatDescription ? description.Text :
                !RequiresDescriptionContext || building != null ? GetFormatedDescription(building) : description.Text;
        }

        protected virtual string GetFormatedDescription(Building building)
        {
            return description.Text;
        }

        public virtual string GetRawAmountText()
        {
            return null;
        }

        public virtual Sprite GetIcon() => icon;

        /// <summary>
        /// Apply and Remove only log and dispatch, so type checks and state changes live in the
        /// subclass hooks.
        /// </summary>
        public void Apply(Building building)
        {
            if (DebugModes.DeepLogs)
            {
                Log.Info($"[BPERK] Apply perk {Name} to {building}");
            }

            OnApply(building);
        }

        public void Remove(Building building)
        {
            if (DebugModes.DeepLogs)
            {
                Log.Info($"[BPERK] Remove perk {Name} from {building}");
            }

            OnRemove(building);
        }

        public virtual float GetFloatAmount() => 0;
        public virtual int GetIntAmount() => 0;
        public virtual bool CanBeBought() => true;
        public virtual string GetTooltipFootnote() => null;

        /// <summary>
        /// Calls GetDescription with a null building and catches every exception, so a perk with
        /// unfilled fields yields a placeholder instead of throwing.
        /// </summary>
        private string GetDescriptionPreview()
        {
            try
            {
                return GetDescription(null);
            }
            catch
            {
                return "- fill missing elements -";
            }
        }

        protected Color GetColor()
        {
            return IsPositive ? Settings.RewardColorCommonPositive : Settings.RewardColorCommonNegative;
        }

        private bool ShouldShowDescPreview()
        {
            return formatDescription && !RequiresDescriptionContext;
        }
    }
}
