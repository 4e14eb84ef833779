/*
 * Presents a need tied to one good. Its amount is the stored total of that good and its dynamic
 * icon is the good's icon. Its description can be formatted with a list of every institution in
 * SO.Settings.Institutions that can use the good. Each institution name is wrapped in a color tag
 * when the game is active and the building is unlocked or already built.
 */
using Rendania.Buildings;
using System.Text;
using UnityEngine;


namespace Rendania.Model.Needs
{
    [CreateAssetMenu(menuName = "Needs/Good Presentation")]
    public class GoodPresentationModel : NeedPresentationModel
    {
        [Header("Presentation")]
        public GoodModel good;

        [SerializeField] public LocaText description;
        /// <summary>
        /// When false, GetDescription ignores the description key and the institutions list and
        /// returns the effect's text unchanged.
        /// </summary>
        public bool formatDescription = true;

        
        public override bool IsGoodBased => true;

        public override string GetDescription(ResolveEffectModel resolveEffect)
        {
            if (!formatDescription)
                return resolveEffect.description.Text;

            // GetText receives the localization key and two arguments: the institutions list
            // first, then the effect's text.
            return GetText(description.key, GetInstitutionsList(), resolveEffect.description.Text);
        }

        string GetInstitutionsList()
        {
            var builder = new StringBuilder();
            
            foreach (var institution in SO.Settings.Institutions)
            {
                if (institution.CanUse(good))
                    Append(builder, institution);
            }
            
            // Each append leaves a trailing comma and space. For institutions A and B the builder
            // holds "A, B, ", and removing two characters yields "A, B". When nothing matches, the
            // length check skips the removal and the result is an empty string.
            if (builder.Length > 0)
                builder.Remove(builder.Length - 2, 2);

            return builder.ToString();
        }

        void Append(StringBuilder sb, InstitutionModel institution)
        {
            sb.Append(GetInstitutionName(institution));
            sb.Append(", ");
        }
        
        string GetInstitutionName(BuildingModel model)
        {
            if (!IsGameActive || !IsAvailable(model))
                return $"{model.displayName}";
            return $"{GetColorTagFor(model)}{model.displayName}</color>";
        }

        string GetColorTagFor(BuildingModel model)
        {
            // This is reached only for available models, so a model that is not unlocked here is
            // one already built through HasAny, and it gets the first tag.
            if (!SO.GameContentService.IsUnlocked(model))
                return "<color=#EC931E>";
            return "<color=#1EC4EC>";
        }

        bool IsAvailable(BuildingModel model) => SO.GameContentService.IsUnlocked(model) || SO.BuildingsService.HasAny(model);
        
        protected override Sprite GetDynamicIcon() => good?.icon;
        public override int GetAmount() => SO.StorageService.GetStorage().GetFullAmount(good.Name);

        public override string ToString()
        {
            return Name;
        }
    }
}
