/*
 * Per-biome asset that describes which building blueprints can be offered: obligatory ones,
 * weighted sets per range, weighted wildcards, reroll pricing and altar charges. Inspector helper
 * methods edit the arrays. Add and AddActive append the buildings picked in the unsaved toAdd list
 * as wildcards and then re-sort by weight. AddAllToLocked rebuilds the obligatory list from every
 * set.
 */
using System;
using System.Linq;
using QFSW.QC.Utilities;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Rendania.Model.Configs
{
  [CreateAssetMenu( menuName = "Rendania/Configs/Biome Blueprints" )]
  public class BiomeBlueprintsConfig : SO
  {
    [Header( "Settings" )]
    public bool allowDuplicates = true;
    public bool useWildcardsToFill = true;
    public int forcedWildcards;
    public int rerollCostIncrease = 10;

    [Header( "Reroll" )]
    public GoodRef rerollCost;

    [Header( "Locked Blueprints" )]
    public Buildings.BuildingModel[] obligatoryBlueprints;

    [Header( "Blueprints" )]
    public BlueprintsRange[] blueprints;
    public BuildingWeightedChance[] wildcards;

    [Header( "Altar" )]
    public int[] altarCharges;


    //NOTE: editor helpers below

    [NonSerialized, ShowInInspector, Space( 20 ), Header( "Inspector Helpers" )]
    Buildings.BuildingModel[] toAdd;

    public void Add()
    {
      wildcards = wildcards
        .Concat( toAdd.Select( b => new BuildingWeightedChance { building = b } ).ToList() )
        .ToArray();
      Sort();
    }

    /// <summary>
    /// Works like Add, then drops every entry whose building is inactive, old entries included, and
    /// keeps one entry per building.
    /// </summary>
    public void AddActive()
    {
      wildcards = wildcards
        .Concat( toAdd.Select( b => new BuildingWeightedChance { building = b } ).ToList() )
        .Where( bc => bc.building.isActive )
        .DistinctBy( bc => bc.building )
        .ToArray();
      Sort();
    }

    /// <summary>
    /// Sorts ascending by Weight, so the lowest-weight wildcard comes first; since OrderBy is
    /// stable, equal weights keep their prior order.
    /// </summary>
    void Sort()
    {
      wildcards = wildcards
        .OrderBy( r => r.Weight )
        .ToArray();
    }

    /// <summary>
    /// Replaces obligatoryBlueprints with each distinct building found across all ranges and their
    /// sets.
    /// </summary>
    void AddAllToLocked()
    {
      obligatoryBlueprints =
        blueprints
        .SelectMany( c => c.sets )
        .SelectMany( s => s.buildings )
        .Select( bc => bc.building )
        .Distinct()
        .ToArray();

      SetAsDirty();
    }
  }
}
