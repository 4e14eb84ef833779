/*
 * Asset describing one world-map biome: localized texts, map look, maps, meta currencies, starting
 * buildings, wanted trade goods, gameplay configs, glade contents and effect lists. Two query
 * methods derive goods from the glade containers. GetDepositsGoods merges deposit and ore
 * production goods. GetTreesGoods gathers every good that the natural resource rules yield, using
 * GetAllGoodsFrom to expand one rule. Both return lazy LINQ sequences, so the containers are read
 * when the result is enumerated, not when the method is called.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings;
using Rendania.Controller.Generator;
using Rendania.Model;
using Rendania.Model.Configs;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Rendania.WorldMap
{
  [CreateAssetMenu(menuName = "Rendania/WorldMap/Biom")]
  public class BiomeModel : SO
  {
    public LocaText displayName;
    public LocaText description;

    [Header("Content Texts")]
    public LocaText soilGrade;
    public LocaText size;

    [Header("World Map")]
    public bool                             isTutorialBiome;
    public bool                             canBePicked;
    public bool                             canBePickedInDemo;
    public Material                         material;
    public GameObject[]                     fields;
    [AllowedNull]
    public GameObject                       biomeVFX;
    public Sprite                           icon;
    public LocaText                         townName;
    public LocaText                         townDescription;
    
    [Header("Content")]
    public MapData[]                        maps;
    public OreModel[]                       Ore;
    public MetaCurrencyRef                  baseMetaCurrency;
    public MetaCurrencyRef                  nearbyMetaCurrency;
    public bool                             canHaveModifier = true;

    [Header("Initial Buildings")]
    public HearthModel                      mainHearth;
    public StorageModel                     mainStorage;

    [Header("Trade")]
    public GoodModel[]                      wantedGoods;

    [Header("Configs")]                 
    public SeasonsConfig                    seasons;
    public NewcomersConfig                  newcomers;
    public MusicConfig                      music;
    /// <summary>
    /// Points to the biome's graphics through Addressables, so the asset has to be loaded before
    /// use instead of being referenced directly.
    /// </summary>
    public AssetReference                   graphics;
    public TradeConfig                      trade;
    public BiomeDifficultyConfig difficulty;
    public BiomeHostilityConfig hostility;

    [Header("Meta Progress")]
    public bool haseBaseReward = true;
    public bool                             haseNearbyReward = true;
    public float reputationToExpWinRatio    = 10;
    public float reputationToExpLooseRatio  = 10;
    public int                              expForLooseWithoutPoints = 5;

    [Header("Glades Objects")]
    public Rendania.Model.NaturalResourcesContainer mapResources;
    public RewardsContainer gladesRewards;
    public DepositsContainer gladesDeposits;
    public SpringsContainer gladesSprings;
    public OreContainer     oreDeposits;
    public BuildingsContainer gladesBuildings;
    public RelicsContainer                  gladesRelics;
    public LandPatchesContainer             landPatches;

    [Header("Custom Effects")]
    public EffectModel[] earlyEffects;

    [Header("Custom Effects")]
    public EffectModel[] effects;    
    
    [Header("Corsair")]
    public string[]     corsairDrizzleProfiles;
    public string[]     corsairClearanceProfiles;
    public string[]     corsairStormProfiles;

    /// <summary>
    /// Flattens every chance of every deposit level into its production good, appends the good of
    /// every ore chance, and drops repeats; a good that appears in two levels, or as both a deposit
    /// good and an ore good, is yielded once.
    /// </summary>
    public IEnumerable<GoodModel> GetDepositsGoods() =>
      gladesDeposits.levels.SelectMany(l => l.chances).Select(c => c.deposit.production.good)
                    .Concat(oreDeposits.levels.SelectMany(l => l.chances).Select(a => a.ore.refGood.good))
                    .Distinct();

    /// <summary>
    /// Each rule contributes its main production good and all its extra production goods; Distinct
    /// then removes goods shared between rules.
    /// </summary>
    public IEnumerable<GoodModel> GetTreesGoods() =>
      mapResources.resourcesRules.SelectMany(GetAllGoodsFrom).Distinct();

    private IEnumerable<GoodModel> GetAllGoodsFrom(NaturalResourceRule rule)
    {
      // Main good first, then extras; duplicates inside one rule are left for the caller's
      // Distinct to remove.
      var goods = new List<GoodModel>
      {
        rule.resource.production.good
      };
      goods.AddRange(rule.resource.extraProduction.Select(g => g.good));
      return goods;
    }          
  }
}
