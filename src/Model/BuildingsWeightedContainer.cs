/*
 * Defines a weighted group of buildings that is itself weightable, so whole groups can be picked
 * by weight and then a building picked from inside. Inspector buttons take the toAdd list, wrap
 * each entry with the default weight of 100, append them and re-sort.
 */
using System;
using System.Linq;
using UnityEngine;
using Rendania.Buildings;
using Sirenix.OdinInspector;

namespace Rendania.Model {

  [CreateAssetMenu(menuName = "Rendania/Settings/Buildings Weighted Container")]
  public class BuildingsWeightedContainer : SO, IWeightable<BuildingsWeightedContainer> {

    [Range(0, 100)]
    [SerializeField] private int weight = 100;
    public int Weight => weight;

    public BuildingWeightedChance[] buildings;

    [HorizontalGroup("Add Buildings"), GUIColor(1, 0.7f, 0.5f)]
    public void Add() {
      // Appends every building in toAdd, including duplicates of ones already listed, then sorts.
      buildings = buildings.Concat(toAdd.Select(b => new BuildingWeightedChance() { building = b })
        .ToList()).ToArray();
      Sort();
    }

    [HorizontalGroup("Add Buildings"), GUIColor(1, 0.7f, 0.5f)]
    public void AddActive() {
      buildings = buildings
        .Concat(toAdd.Select(b => new BuildingWeightedChance() { building = b })
        .ToList())
        .Where(bc => bc.building.isActive)
        .ToArray();
      Sort();
    }

    /// <summary>
    /// Returns the container itself, which lets it act as both the weighted item and the chosen
    /// value.
    /// </summary>
    public BuildingsWeightedContainer Value => this;

    /// <summary>
    /// OrderBy is stable, so entries with equal weight keep their relative order, with the lightest
    /// entries first.
    /// </summary>
    void Sort() {
      buildings = buildings.OrderBy(r => r.Weight).ToArray();
    }

    /// <summary>
    /// Not serialized: this is a scratch list filled in the inspector for the Add buttons and not
    /// saved with the asset.
    /// </summary>
    [NonSerialized, ShowInInspector]
    [Space(20), HorizontalGroup("Add Buildings")]
    [HideLabel, InlineButton("Add", Label = "Add All")]
    [InlineButton("AddActive", Label = "Add All Active")]
    [HeaderAttribute("Inspector Helpers")]
    BuildingModel[] toAdd;

  }

  [Serializable]
  public class BuildingWeightedChance : IWeightable<BuildingModel> {

    [Range(0, 100)]
    [SerializeField] private int weight = 100;
    public int Weight => weight;

    public BuildingModel building;
    public BuildingModel Value => building;
  }
}
