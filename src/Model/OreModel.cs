/*
 * ScriptableObject asset describing an ore deposit: its good, charge tables, display products,
 * presentation, label and map prefab. isActive backs the IModel active flag.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model
{
    [CreateAssetMenu(menuName = "Ore")]
    public class OreModel : SO, IModel, IPreviewableModel
    {
        /// <summary>
        /// Writing this property renames the asset through Rename.
        /// </summary>
        string NewName
        {
            get => Name;
            set => Rename(value);
        }

        [Header("Production")]
        public GoodRef refGood;
        public int order;

        [Header("Production")]
        public int[] mainCharges;
        public int[] extraChargesLevels;

        /// <summary>
        /// Yields null when refGood has no good assigned.
        /// </summary>
        public Sprite Icon => refGood.good?.icon;

        [Header("Presentation")]
        public GoodRef displayProduct;
        public GoodRefChance[] displayExtraProducts;
        public LocaText displayName;
        public LocaText description;

        public LabelModel label;

        public Rendania.MapObjects.Ore prefab;

        public bool isActive = true;
        bool IModel.IsActive => isActive;
    }
}
