/*
 * Building perk that bundles other perks: applying or removing it forwards the call to each nested
 * perk in array order. Its description is the localization key filled with arguments read from
 * nested perks. Its amount text is either a fixed string or one nested perk's amount. Positivity
 * is set by hand rather than derived from the nested perks.
 */
using Rendania.Buildings;
using Rendania.Model.Effects;
using Service.Debug;
using System;
using System.Linq;
using UnityEngine;

namespace Rendania.Model
{
    [CreateAssetMenu(menuName = "Rendania/Buildings Perks/Composite")]
    public class CompositeBuildingPerkModel : BuildingPerkModel
    {
        //--- Main
        public bool isPositive;
        public BuildingPerkModel[] nestedPerks;

        //--- Description
        [SerializeField] TextArg[] dynamicDescriptionArgs;

        //--- Amount
        [Header("Amount")]
        public bool hasNestedAmount;
        public string amountText;
        public int nestedAmountEffectIndex;

        protected override string GetDescriptionInfo => $"{dynamicDescriptionArgs.Length} parameters will be taken from Dynamic Description Args";
        string AmountPreview => GetAmountText();

        public override bool IsPositive => isPositive;

        protected override string GetFormatedDescription(Building building)
        {
            var key = description.key;
            var args = CreateDynamicArgs(building);
            return GetText(key, args);
        }

        private string[] CreateDynamicArgs(Building building)
        {
            // Arguments are produced in the same order as dynamicDescriptionArgs, each resolved by
            // GetTextArg against the given building.
            return Array.ConvertAll(dynamicDescriptionArgs, arg => GetTextArg(arg, building));
        }

        protected override void OnApply(Building building)
        {
            foreach (var perk in nestedPerks)
            {
                perk.Apply(building);
            }
        }

        protected override void OnRemove(Building building)
        {
            // Removal walks the same forward order as apply, not the reverse.
            foreach (var perk in nestedPerks)
            {
                perk.Remove(building);
            }
        }

        public override string GetAmountText()
        {
            // When hasNestedAmount is set, nestedAmountEffectIndex must be a valid index into
            // nestedPerks, or the array access throws.
            return hasNestedAmount
                ? nestedPerks[nestedAmountEffectIndex].GetAmountText()
                : amountText;
        }

        public string GetTextArg(TextArg arg, Building building)
        {
            // sourceIndex picks the nested perk. Description passes the building through, so a
            // nested perk that needs context still gets it. Any other type throws
            // NotImplementedException.
            return arg.type switch
            {
                TextArgType.Amount => nestedPerks[arg.sourceIndex].GetAmountText(),
                TextArgType.Description => nestedPerks[arg.sourceIndex].GetDescription(building),
                TextArgType.RawAmount => nestedPerks[arg.sourceIndex].GetRawAmountText(),
                _ => throw new NotImplementedException(arg.type.ToString()),
            };
        }
    }
}
