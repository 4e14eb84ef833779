/*
 * Meta progression asset: the experience good, initial buildings and traders, the level list, demo
 * limits on level and difficulty, and a base trade route limit of 2.
 */
using Rendania.Buildings;
using Rendania.Model.Goals;
using Rendania.Model.Meta;
using Rendania.Model.Orders;
using Rendania.Model.State;
using Rendania.Model.Trade;
using Rendania.WorldMap;
using QFSW.QC.Utilities;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Model.Configs
{
  [CreateAssetMenu( menuName = "Rendania/Configs/Meta" )]
  public class MetaConfig : SO
  {
    [Header( "Meta Resources" )]
    public GoodModel expGood;

    [Space( 30 )]
    public BuildingModel[] initialBuildings;

    [Space( 30 )]
    public TraderModel[] initialTraders;

    [Space( 30 )]
    public LevelModel[] levels;

    [Header( "Demo Meta" )]
    public int maxDemoLevel = 2;
    public int maxDemoDifficulty = 3;

    [Header( "Trade Routes" )]
    public int baseTradeRoutesLimit = 2;
  }
}
