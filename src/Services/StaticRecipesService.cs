/*
 * During loading, precomputes two lookups keyed by good name: the buildings that produce each
 * good, ordered by grade, and the institutions whose recipes consume it. OnLoading fills both maps
 * before delegating to the base loading, so the getters are only meaningful after that.
 * GetSourcesFor expects a name present in Settings.Goods, while GetInstitutionsSinksFor returns a
 * shared empty list for goods that no consuming recipe mentions.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Model.Configs;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Services
{
    public class StaticRecipesService : MetaService, IStaticRecipesService
    {
        /// <summary>
        /// The same empty instance is handed out for every good that has no sinks.
        /// </summary>
        private readonly List<BuildingModel> emptyList = new();
        private readonly Dictionary<string, List<BuildingModel>> goodsSourcesMap = new();
        private readonly Dictionary<string, List<BuildingModel>> institutionsSinks = new();

        protected override UniTask OnLoading()
        {
            MapGoodsSources();
            MapInstitutionsSinks();

            return base.OnLoading();
        }

        /// <summary>
        /// Entries are created with Dictionary.Add, so a duplicate good name in Settings.Goods
        /// would throw.
        /// </summary>
        private void MapGoodsSources()
        {
            foreach (GoodModel good in Settings.Goods)
            {
                goodsSourcesMap.Add(good.Name, new List<BuildingModel>());
                foreach (BuildingModel building in Settings.Buildings)
                {
                    // The Contains check lists a building once per good even when
                    // Settings.Buildings repeats it.
                    if (!building.IsSourceOf(good) ||
                        goodsSourcesMap[good.Name].Contains(building))
                        continue;
                    goodsSourcesMap[good.Name].Add(building);
                }
            }

            // This second pass sorts each good's sources by the order of the grade at which the
            // building yields that good; OrderBy is stable, so ties keep Settings.Buildings order.
            // For example, orders 2, 1, 3 become 1, 2, 3.
            foreach (GoodModel good in Settings.Goods)
            {
                goodsSourcesMap[good.Name] = goodsSourcesMap[good.Name]
                    .OrderBy(b => b.GetGradeOf(good).order)
                    .ToList();
            }
        }

        private void MapInstitutionsSinks()
        {
            foreach (BuildingModel building in Settings.Buildings)
            {
                if (building is not InstitutionModel institution)
                {
                    continue;
                }

                foreach (InstitutionRecipeModel recipe in institution.recipes)
                {
                    MapInstitionRecipe(institution, recipe);
                }
            }
        }

        private void MapInstitionRecipe(
            InstitutionModel institution,
            InstitutionRecipeModel recipe)
        {
            // Recipes that use goods without consuming them add no sink.
            if (!recipe.isGoodConsumed)
            {
                return;
            }

            foreach (GoodRef good in recipe.requiredGoods.goods)
            {
                if (!institutionsSinks.ContainsKey(good.Name))
                {
                    institutionsSinks.Add(good.Name, new List<BuildingModel>());
                }

                // There is no duplicate check, so an institution appears once for each consuming
                // mention of the good.
                institutionsSinks[good.Name].Add(institution);
            }
        }

        public List<BuildingModel> GetSourcesFor(
            string goodName)
        {
            // Indexer access throws KeyNotFoundException for a name not in Settings.Goods.
            return goodsSourcesMap[goodName];
        }

        public List<BuildingModel> GetInstitutionsSinksFor(
            string goodName)
        {
            if (!institutionsSinks.ContainsKey(goodName))
            {
                return emptyList;
            }

            return institutionsSinks[goodName];
        }
    }
}
