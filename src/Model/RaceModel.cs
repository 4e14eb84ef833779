/*
 * Race asset holding a race's presentation, villager prefabs, names, resolve and reputation
 * tuning, needs, and per-building-tag characteristics. Two lookups are built lazily on first use
 * and then kept: a set of need categories taken from needs, and a dictionary from characteristic
 * tag to characteristic. Nothing in this class rebuilds them, so edits to needs or characteristics
 * after the first query are not reflected. GetFullDescription composes the localized description
 * with an optional reveal-effect suffix and an optional needs suffix. The needs list includes only
 * visible needs that have a reference good.
 */
using Rendania.Buildings;
using Rendania.Characters.Villagers;
using Rendania.Model.Stats;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.InputSystem;

namespace Rendania.Model
{
  [CreateAssetMenu(menuName = "Rendania/Actors/Race")]
  public class RaceModel : SO, IPreviewableModel, IModel
  {
    [Header("Presentation")]
    public Sprite icon;
    public Sprite roundIcon;
    public Sprite widePortrait;
    public Sprite lowResolveNewsIcon;
    public Sprite raceResolveIcon;
    public LocaText displayName;
    public LocaText pluralName;
    public LocaText description;
    public int order;
    public InputAction assignAction;

    [Header("Tag")]
    public ModelTag tag;

    [Header("Prefabs")]
    public Villager malePrefab;
    public Villager femalePrefab;

    [Header("Sounds")]
    public Sound.RacialSound avatarClickSound;
    public Sound.RacialSound ambientSounds;

    [Header("Names")]
    public string[] maleNames;
    public string[] femaleNames;

    public bool isActive = true;
    public bool isEssential = true;

    [Header("Stats")]
    public float initialResolve = 30f;
    public float maxResolve = 100f;
    public float minResolve;

    [Header("Resolve")]
    public float resolvePositveChangePerSec = 1f;
    public float resolveNegativeChangePerSec = 1f;
    public float resolveNegativeChangeDiffFactor = 1f;

    [Header("Resolve Reputation")]
    public float reputationPerSec = 0.02f;
    public int minPopulationToGainReputation = 1;
    public Vector2 resolveForReputationTreshold = new Vector2(.5f, .9f);
    public float maxReputationFromResolvePerSec = 1f;
    public float reputationTresholdIncreasePerReputation = .03f;
    public float resolveToReputationRatio = .5f;
    public float populationToReputationRatio = .7f;

    [Header("Resolve Presentation")]
    public LocaText resilienceLabel;
    public LocaText demandingLabel;
    public LocaText decadentLabel;

    [Header("Needs")]
    public NeedModel[] needs;
    public float needsInterval;
    public int hungerTolerance = 3;
    [AllowedNull] public ResolveEffectModel hungerEffect;
    [AllowedNull] public ResolveEffectModel homelessPenalty;
    [AllowedNull] public ResolveEffectModel hostilityPenalty;
    public ResolveEffectModel[] initialEffects;

    [Header("Characteristics")]
    public RaceCharacteristicModel[] characteristics;

    [Header("Death penalties")]
    public EffectModel[] deathEffects;

    [Header("Reveal Effect")]
    public EffectModel revealEffect;

    Sprite IPreviewableModel.Icon => icon;

    bool IModel.IsActive => isActive;

    /// <summary>
    /// Both fields stay null until the first call that needs them, then keep their first contents.
    /// </summary>
    HashSet<NeedCategoryModel> needsCategoriesLookup;
    Dictionary<BuildingTagModel, RaceCharacteristicModel> characteristicsCache;

    bool NonActive => !isActive;

    /// <summary>
    /// Linear scan of the needs array; it does not use the cached category set.
    /// </summary>
    public bool HasNeed(NeedModel need) => needs.Contains(need);

    public bool HaveNeedFromCategory(NeedCategoryModel category)
    {
      // Built once from every need's category, with duplicates collapsed. Later queries are plain
      // set lookups.
      if (needsCategoriesLookup == null)
        needsCategoriesLookup = new HashSet<NeedCategoryModel>(needs.Select(n => n.category).Distinct());

      return needsCategoriesLookup.Contains(category);
    }

    public Villager GetPrefabFor(bool isMale)
    {
      // Any value other than true selects the female prefab, and true selects the male prefab.
      if (!isMale) return femalePrefab;
      return malePrefab;
    }

    public bool HasCharacteristicsFor(BuildingTagModel tag)
    {
      // ToDictionary throws if two characteristics share a tag or a tag is null. Both methods
      // build the same cache, so whichever runs first fills it.
      if (characteristicsCache == null)
        characteristicsCache = characteristics.ToDictionary(c => c.tag, c => c);

      return characteristicsCache.ContainsKey(tag);
    }

    public RaceCharacteristicModel GetCharacteristicsFor(BuildingTagModel tag)
    {
      if (characteristicsCache == null)
        characteristicsCache = characteristics.ToDictionary(c => c.tag, c => c);

      // The check runs only when DebugModes.Assertions is on. Otherwise a missing tag surfaces as
      // a KeyNotFoundException from the indexer below.
      if (DebugModes.Assertions)
        Assert.IsTrue(characteristicsCache.ContainsKey(tag), Name + " does not contain any charactertistic for " + tag.Name);

      return characteristicsCache[tag];
    }

    public string GetDisplayNameFor(int amount)
    {
      // Singular covers 1 and also 0 or negative amounts; for example, 2 gives the plural name.
      if (amount <= 1) return displayName.Text;
      return pluralName.Text;
    }

    public string GetFullDescription(bool withRevealEffect, bool withNeeds)
    {
      var description = new StringBuilder();
      description.Append(this.description.Text);

      // The reveal suffix needs both the caller's flag and an unlock reported by the meta perks
      // service for this race's Name.
      if (withRevealEffect && SO.MetaPerksService.IsRevealEffectUnlocked(Name))
        description.Append(GetText(Texts.Content.Races.RevealEffectSufixKey, revealEffect.Description));

      if (withNeeds)
      {
        // Each suffix is produced by GetText from a text key and an argument, then appended after
        // the base description.
        description.Append(GetText(Texts.Content.Races.NeedsSufixKey, GetNeedsList()));
      }

      return description.ToString();
    }

    string GetNeedsList()
    {
      // ShouldShowNeedInDescription acts as the filter and GetNeedName formats each entry.
      return needs.ToCommaSeparatedList(ShouldUsePeriods(), GetNeedName, ShouldShowNeedInDescription);
    }

    bool ShouldShowNeedInDescription(NeedModel need)
    {
      // Requiring referenceGood here matters because GetNeedName reads it without a null check.
      return need.isVisible && need.referenceGood != null;
    }

    string GetNeedName(NeedModel need)
    {
      return need.referenceGood.GetNameWithIcon();
    }

    void SortNeeds()
    {
      // OrderBy is stable, so needs that share an order value keep their relative positions. The
      // category lookup does not depend on order, so it stays valid.
      needs = needs.OrderBy(n => n.order).ToArray();
      SetAsDirty();
    }
  }

  /// <summary>
  /// Per-building-tag entry. The tag is the key in RaceModel's characteristics cache, so a tag
  /// repeated across entries makes that cache build throw. Each of the three effect fields may be
  /// null.
  /// </summary>
  [Serializable]
  public class RaceCharacteristicModel
  {
    public BuildingTagModel tag;
    [AllowedNull] public VillagerPerkModel effect;
    [AllowedNull] public EffectModel globalEffect;
    [AllowedNull] public BuildingPerkModel buildingPerk;
  }
}
