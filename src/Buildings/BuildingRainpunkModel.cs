/*
 * Asset configuration for a building's rainpunk module: the water it uses, its unlock price, and
 * its engines. Each engine has a water use per second, sounds for going up and down, text, and
 * per-level perks, with a level cap that defaults to 4.
 */
using System;
using Rendania.Buildings.Upgrades.Perks;
using Rendania.Buildings.UI.WorkplaceTabs;
using Rendania.Model;
using Rendania.Services.UI.Tooltips;
using Rendania.Model.Configs;
using Rendania.Services;
using Rendania.Model.Orders;
using Rendania.Model.Sound;
using Rendania.Model.State;
using UnityEngine;

namespace Rendania.Buildings {
[CreateAssetMenu(menuName = "Building/Rainpunk Module")]
public class BuildingRainpunkModel : SO {
    public WaterModel     water;
    public GoodRef        unlockPrice;
    public RainpunkEngineModel[] engines;
}

[Serializable]
public class RainpunkEngineModel {
    public EngineType type;
    public float waterPerSec;
    public SoundRef upSound;
    public SoundRef downSound;
    public LocaText counterText;
    public LocaText usageText;
    public RainpunkEngineLevel[] levels;
    public int maxLevel = 4;
}

[Serializable]
public class RainpunkEngineLevel{
    public BuildingPerkModel perk;
    public int level;
}
}
