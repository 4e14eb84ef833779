/*
 * Abstract base for need presentations. Subclasses supply the amount, a dynamic icon and whether
 * the need is good-based. The base provides overridable defaults for the description and the
 * per-race amount, and resolves the icon.
 */
using Rendania.Model.Needs;
using UnityEngine;

namespace Rendania.Model.Needs
{
    [CreateAssetMenu(menuName = "Need")]
    public abstract class NeedPresentationModel : SO
    {
        public abstract bool IsGoodBased { get; }
        
        [Header("Text displayed if need is not fulfilled")]
        public LocaText missingThought;

        [Header("Used to explain logic that require fulfilling this need. {0} - amount")]
        public LocaText orderDescription;
        
        [Header("Fill this icon if you want to override what is displayed")]
        [AllowedNull] public Sprite overrideIcon;

        public abstract int GetAmount();
        protected abstract Sprite GetDynamicIcon();
        
        public virtual string GetDescription(ResolveEffectModel resolveEffect)
        {
            return resolveEffect.description.Text;
        }

        public Sprite GetIcon()
        {
            // An assigned override always takes priority. Unity's overloaded != also treats a
            // destroyed sprite as null, so GetDynamicIcon is used in that case.
            if (overrideIcon != null)
                return overrideIcon;

            return GetDynamicIcon();
        }

        public override string ToString()
        {
            return Name;
        }

        public virtual int GetAmountFor(RaceModel race)
        {
            // The default ignores the race. HousePresentationModel overrides this to count only
            // houses that can take the race.
            return GetAmount();
        }

        string NewName
        {
            get => Name;
            set => Rename(value);
        }
    }
}
