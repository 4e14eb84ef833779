/*
 * Saved description of a glade: whether it was discovered, its model name, danger level,
 * reward-chase timing, field coordinates and the objects placed in it, plus hiding progress in
 * GladeExplorationState. GladeObjectState gives each placed object a name, field, rotation and
 * blocked flag, and GladeRelicState adds a reward-chase flag.
 */
using System.Collections.Generic;
using Rendania.Buildings;
using Rendania.MapObjects;
using UnityEngine;

namespace Rendania.Model.State {
  public class GladeExplorationState {
    public GladeState glade;
    public float hidingProgress;
  }
  public class GladeState {
    public bool wasDiscovered;
    public string model;
    public DangerLevel dangerLevel;
    public bool hasRewardChase;
    public float rewardChaseStart;
    public float rewardChaseEnd;
    public List<Vector2Int> fields;
    public List<GladeObjectState> rewards;
    public List<OreState> ore;
    public List<ResourceDepositState> deposits;
    public List<SpringState> springs;
    public List<GladeObjectState> buildings;
    public List<GladeRelicState> relics;
  }
  public class GladeObjectState {
    public string name;
    public Vector2Int field;
    public int rotation;
    public bool blocked;
  }
  public class GladeRelicState : GladeObjectState {
    public bool isRewardChase;
  }
}
