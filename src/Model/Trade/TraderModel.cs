/*
 * Trader asset holding display texts, sounds, timing, wanted and offered goods, merchandise and
 * assault settings. Two helper methods report duplicate goods in the desired list and across the
 * offered and guaranteed lists.
 */
using System.Linq;
using Rendania.Model.Sound;
using UnityEngine;

namespace Rendania.Model.Trade
{
    
    [CreateAssetMenu(menuName = "Trade/Trader")]
    public class TraderModel : SO, IPreviewableModel, IModel
    {
        public Sprite icon;
        public Sprite newsIcon;

        public LocaText displayName;
        public LabelModel label;
        public LocaText description;
        public LocaText assaultLockedTooltipText;
        public LocaText dialogue;

        [Header("Sounds")]
        public SoundRef panelOpenedSound;
        public SoundRef panelClosedSound;
        public SoundRef transactionSound;
        public SoundRef arrivalSound;
        public SoundRef departureSound;
        
        [Header("Times")]
        public float stayingTime;
        public float arrivalTime;
        
        public bool isActive = true;
        public bool isInWiki = true;
        [Space]
        public GoodModel[] desiredGoods;
        public Vector2Int goodsAmount;
        public GoodRef[] guaranteedOfferedGoods;
        public int baseMerchandiseAmount = 2;

        [Header("Offer")]
        public GoodRefWeight[] offeredGoods;
        [Space]
        public EffectDrop[] merchandise;

        [Space]
        [Header("Assault")]
        public Vector2Int villagersKilledInAssault = new Vector2Int(1, 5);
        [Range(0, 1)]
        public float percentageOfStolenGoods = 0.25f;
        [Range(0, 1)]
        public float percentageOfStolenEffects = 0.25f;
        public bool canAssault = true;
        public EffectModel[] assaultEffects;

        Sprite IPreviewableModel.Icon => icon;
        bool IModel.IsActive => isActive;
        /// <summary>
        /// Reading returns the asset Name, and assigning calls Rename, so the property edits the
        /// asset name directly.
        /// </summary>
        string NewName
        {
            get => Name;
            set => Rename(value);
        }

        /// <summary>
        /// Compares the length with the count of distinct entries. For example, [A, B, A] has
        /// length 3 but 2 distinct goods, so the method returns true.
        /// </summary>
        public bool HasDesiredDuplicate() => 
            desiredGoods.Length != desiredGoods.Distinct().Count();

        /// <summary>
        /// The offered and guaranteed goods are counted as one pool, so a good that appears in both
        /// lists also counts as a duplicate.
        /// </summary>
        public bool HasOfferedDuplicate() =>
            offeredGoods.Length + guaranteedOfferedGoods.Length
            != offeredGoods.Select(g => g.good).Concat(guaranteedOfferedGoods.Select(g => g.good)).Distinct().Count();

        [System.Serializable]
        public class TraderBargainSound
        {
            /// <summary>
            /// Pairs a ratio value with the sound to play for it.
            /// </summary>
            public float ratio;
            public SoundRef sound;
        }
    }
}
