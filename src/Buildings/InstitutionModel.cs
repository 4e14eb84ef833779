/*
 * Describes an institution building asset: its profession, prefab, workplaces, recipes and active
 * effects. Its shown text is built from two parts. A comma-joined list of the needs its recipes
 * serve goes into the localized description. A list of passive effect names is appended after it.
 * CanServe and CanUse answer lookups from two hash sets built from the recipes on first use. The
 * sets are kept afterwards, so they reflect the recipes as they were at that first call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Rendania.Model;
using UnityEngine;

namespace Rendania.Buildings
{
    [CreateAssetMenu(menuName = "Building/Institution")]
    public class InstitutionModel : UpgradableBuildingModel
    {
        const string CategoryInstitution = "Institution";

        public ProfessionModel profession;
        public Institution prefab;
        public WorkplaceModel[] workplaces;
        public InstitutionRecipeModel[] recipes;
        /// <summary>
        /// Effects listed in the description after the prefix text; each entry also carries a
        /// minimum worker count.
        /// </summary>
        public InstitutionEffectModel[] activeEffects;
        public int cystsAmount = 3;
        public int maxSpacePerIngredient = 4;

        public override Building Prefab => prefab;
        public override ProfessionModel Profession => profession;
        /// <summary>
        /// Institutions report themselves as non-production buildings, unlike mines.
        /// </summary>
        public override bool IsProductionBuilding { get; } = false;
        public override int WorkplacesCount => workplaces.Length;
        public override string Description => GetFullDescription();
        public override string ListDescription => GetFullDescription();

        HashSet<NeedModel> needsCache;
        HashSet<GoodModel> goodsCache;

        /// <summary>
        /// The need list fills the description's format text, then the effects sentence is
        /// appended. When there are no effects that part is null, and string concatenation treats
        /// it as empty.
        /// </summary>
        string GetFullDescription()
        {
            return GetText(description.key, GetProductionList()) + GetPassivesList();
        }

        /// <summary>
        /// Joins one entry per recipe with ", ". For example, two recipes serving A and B, where
        /// only B is free, give " A, B" followed by the free suffix.
        /// </summary>
        string GetProductionList()
        {
            var sb = new StringBuilder();

            for (var i = 0; i < recipes.Length; i++)
            {
                Append(recipes[i], sb);
                if (i < recipes.Length - 1)
                {
                    sb.Append(", ");
                }
            }

            return sb.ToString();
        }

        string GetPassivesList()
        {
            // With no effects the whole passive sentence is skipped rather than leaving a dangling
            // prefix.
            if (activeEffects.Length == 0)
            {
                return null;
            }

            var sb = new StringBuilder();
            // Leading space separates this sentence from the need list it is appended to.
            sb.Append(" ");

            sb.Append(GetText("Building_Institutions_ActiveEffectsDescriptionPrefix"));
            sb.Append(" ");

            for (var i = 0; i < activeEffects.Length; i++)
            {
                sb.Append(activeEffects[i].effect.DisplayName);
                if (i < activeEffects.Length - 1)
                {
                    sb.Append(", ");
                }
            }

            if (ShouldUsePeriods())
            {
                sb.Append(".");
            }

            return sb.ToString();
        }

        void Append(InstitutionRecipeModel recipe, StringBuilder sb)
        {
            sb
                .Append(" " + recipe.servedNeed.DisplayName);

            // Recipes that do not consume their good get the free suffix right after the need
            // name.
            if (!recipe.isGoodConsumed)
            {
                sb.Append(GetText("Building_Institutions_FreeRecipeDescriptionSuffix"));
            }
        }

        public bool CanServe(NeedModel need)
        {
            // Built lazily on first query; Distinct only drops repeats before the set would drop
            // them anyway.
            if (needsCache == null)
            {
                needsCache = new HashSet<NeedModel>(recipes.Select(r => r.servedNeed)
                    .Distinct());
            }

            return needsCache.Contains(need);
        }

        public bool CanUse(GoodModel good)
        {
            if (goodsCache == null)
            {
                // Flattens every required good of every recipe into one set, so a good counts if
                // any recipe needs it.
                goodsCache = new HashSet<GoodModel>(recipes.SelectMany(r => r.requiredGoods.goods
                        .Select(g => g.good)));
            }

            return goodsCache.Contains(good);
        }

        /// <summary>
        /// Grows the workplaces array by one default workplace, which also raises WorkplacesCount.
        /// </summary>
        public void AddWorkplace()
        {
            workplaces = workplaces.ForceAdd(WorkplaceModel.Create());
        }
    }

    [Serializable]
    public class InstitutionEffectModel
    {
        public EffectModel effect;
        public int minWorkers = 1;

        public string Name => effect.Name;
    }
}
