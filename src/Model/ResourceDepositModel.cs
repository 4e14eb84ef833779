/*
 * Data asset describing one kind of resource deposit: its footprint, main and extra production,
 * charges and regeneration, the minimum recipe grade needed to collect from it, its label and its
 * prefabs. Its description can append a localized minimum-grade line with the grade's icon.
 */
using Service.Debug;
using UnityEngine;

namespace Rendania.Model
{
    [CreateAssetMenu(menuName = "ResourceDeposit")]
    public class ResourceDepositModel : SO, IPreviewableModel, IModel
    {
        public bool isActive = true;
        public Vector2Int size;

        [Header("Production")]
        public GoodRef production;
        public GoodRefChance[] extraProduction;

        [Header("Charges")]
        public int charges = 1;
        public bool canRegenerate;
        public float regenerationTime = 10;
        public DepositType type = DepositType.Large;

        [SerializeField]
        private LocaText description;
        public LocaText displayName;

        public LabelModel label;
        public bool displayMinGradeOnIndicator;
        public bool displayMinGradeInDescription;
        public Buildings.RecipeGradeModel minGradeToCollect;
        [Header("Presentation")]
        public string villagerAnimationFlag = "Using";
        public MapObjects.ResourceDeposit[] prefabs;

        public string GoodName => production.Name;
        /// <summary>
        /// The null-conditional access gives a null icon when the production reference has no good.
        /// </summary>
        public Sprite Icon => production.good?.icon;
        public int Order => 0;
        public ResourceDepositModel Value => this;
        public string Description => GetDescription();
        bool IModel.IsActive => isActive;

        string NewName
        {
            get => Name;
            set => Rename(value);
        }

        private string GetDescription()
        {
            // With the flag on, minGradeToCollect must be set, because its TMP icon is formatted
            // into the "Deposits_MinGradeRequired" text that follows a space.
            return !displayMinGradeInDescription
                ? description.Text
                : description.Text + " " + GetText("Deposits_MinGradeRequired", minGradeToCollect.GetTMPIcon());
        }
    }
}
