/*
 * Building perk that grants a mine extra charges at a set ore level, optionally including extra
 * ore, through Mine.GrantCharges. Its description needs the concrete mine: it lists, per good, the
 * charges the ore under that mine would yield. With no mine it falls back to the plain text.
 */
using Service.Debug;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Rendania.Buildings;
using Rendania.MapObjects;

namespace Rendania.Model
{
    [CreateAssetMenu(menuName = "Rendania/Buildings Perks/Mine Charges")]
    public class MineChargesBuildingPerkModel : BuildingPerkModel
    {
        [SerializeField] private bool unlockMainOre = true;
        [SerializeField] private int oreLevel;
        [SerializeField] private bool unlockExtraOre;
        /// <summary>
        /// Reused scratch map from good to charge count. It is cleared at the start of each
        /// GetOreGainText call, so it keeps nothing between calls.
        /// </summary>
        private readonly Dictionary<GoodModel, int> oreCache = new();

        public override bool IsPositive => true;

        protected override string GetDescriptionInfo => "{0} - list of gained ore";

        protected override bool RequiresDescriptionContext => true;

        protected override string GetFormatedDescription(Building building)
        {
            // Also returns the plain text when the building is not a mine.
            if (building is Mine mine)
            {
                return GetText(description.key, GetOreGainText(mine));
            }

            return description.Text;
        }

        protected override void OnApply(Building building)
        {
            if (building is Mine mine)
            {
                ApplyTo(mine);
            }
            else if (DebugModes.Assertions)
            {
                throw new ArgumentException($"Can't apply {Name} (mine charges) to a {building}");
            }
        }

        protected override void OnRemove(Building building)
        {
        }

        private void ApplyTo(Mine mine)
        {
            mine.GrantCharges(oreLevel, unlockExtraOre);
        }

        public override string GetAmountText()
        {
            return null;
        }

        private string GetOreGainText(Mine mine)
        {
            oreCache.Clear();

            foreach (var ore in mine.GetOreUnderMine())
            {
                if (unlockMainOre)
                {
                    // Main and extra charges both use the ore's good as the key, so ores that
                    // share a good fall on one dictionary entry.
                    oreCache.Change(ore.Model.refGood.good, ore.GetMainAvailableChargesFor(oreLevel));
                }

                if (unlockExtraOre)
                {
                    oreCache.Change(ore.Model.refGood.good, ore.GetExtraAvailableChargesFor(oreLevel));
                }
            }

            var sb = new StringBuilder();
            foreach (var goodCharges in oreCache)
            {
                sb.Append($"{goodCharges.Value} {goodCharges.Key.GetNameWithIcon()}");

                // A separator follows every entry except the one whose key matches the last
                // entry's. For two goods A and B with 3 and 2 charges, this gives "3 A, 2 B".
                if (goodCharges.Key != oreCache.Last().Key)
                {
                    sb.Append(", ");
                }
            }

            return sb.ToString();
        }
    }
}
