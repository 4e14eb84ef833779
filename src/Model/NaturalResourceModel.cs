/*
 * ScriptableObject asset describing a gatherable natural resource. It holds generation and
 * regeneration settings, the good produced plus chance-based extras, and a reference good and
 * order. It also carries presentation, map-editor color and shortcut, sounds and tree highlight
 * colors. It counts as active for IModel only when isGenerated is true.
 */
using Rendania.Buildings;
using Rendania.Model.Sound;
using Rendania.View.Utils;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Rendania.Model
{
    [CreateAssetMenu(menuName = "NaturalResource")]
    public class NaturalResourceModel : SO, IModel, IPreviewableModel
    {
        /// <summary>
        /// Writing this property renames the asset through Rename rather than storing a field.
        /// </summary>
        string NewName
        {
            get => Name;
            set => Rename(value);
        }

        [Header("Generation")]
        public bool isGenerated = true;
        public float regenerationTime = 10;
        public int charges = 1;
        public string villagerAnimationFlag = "Using";

        [Header("Production")]
        public GoodRef production;
        public GoodRefChance[] extraProduction;

        [Header("Recipe Ref Good")]
        public GoodModel refGood;
        public int order;

        [Header("Charges")]
        public bool canRegenerate;

        /// <summary>
        /// Throws if refGood is left unset.
        /// </summary>
        public string RefGoodName => refGood.Name;
        public string ProductName => production.Name;
        /// <summary>
        /// Yields null when the production reference has no good assigned.
        /// </summary>
        public Sprite Icon => production.good?.icon;

        [Header("Presentation")]
        public LocaText displayName;
        public LocaText description;

        public LabelModel label;
        public Rendania.MapObjects.NaturalResource[] prefabs;

        /// <summary>
        /// Explicit implementation: isGenerated doubles as the IModel active flag.
        /// </summary>
        bool IModel.IsActive => isGenerated;

        [Header("Map Editor")]
        public Color editorColor = Color.white;

        [Header("Sounds")]
        public SoundRef gatheringSound;
        public SoundRef finalSound;

        [Header("Highlight Colors")]
        public Color defaultTreesColor;
        public Color highlightedTreesColor;
        public Color outOfRangeTreesColor;

        public Key editorShortcut;
    }
}
