/*
 * Ironman mode asset: enable flag, failure rewards, starting and hidden unlocks, core upgrades,
 * upgrade tiers, a preview-build loss count and seed settings. Two editor helpers read the editor
 * settings: one copies goal rewards into hiddenUnlocks, and the other lists capital upgrades by
 * reward type name.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Model.Goals;
using Rendania.Model.Meta;
using Rendania.WorldMap;
using UnityEngine;

namespace Rendania.Model.Configs
{
  [CreateAssetMenuAttribute( menuName = "Rendania/Configs/Ironman" )]
  public class IronmanConfig : SO
  {
    [Header( "Settings" )]
    public bool ironmanEnabled;

    public MetaCurrencyRef[] failureRewards;

    public MetaRewardModel[] startingUnlocks;

    public List<MetaRewardModel> hiddenUnlocks;

    public CapitalUpgradeModel[] coreUpgrades;

    public IronmanUpgradesTier[] picks;

    public bool isPreviewBuild = true;
    public int previewBuildInitialLosses = 50;

    public int wonGamesToResetSeed = 3;
    public int maxSeed = 7777;
    public int optionsAmount = 3;

    /// <summary>
    /// Adds each goal reward of the five listed types only once; Contains also skips rewards
    /// already added earlier in the same pass.
    /// </summary>
    void AddGoalsUnlocks()
    {
      var settings = Settings.LoadEditorSettings( false );
      foreach( var goal in settings.goals )
        foreach( var reward in goal.rewards )
          if ( !hiddenUnlocks.Contains( reward ) &&
            ( reward is BuildingMetaRewardModel ||
            reward is EssentialBuildingMetaRewardModel ||
            reward is EffectMetaRewardModel ||
            reward is CapitalHomeDecorationMetaRewardModel ||
            reward is TraderMetaRewardModel ) )
            hiddenUnlocks.Add( reward );
    }

    /// <summary>
    /// Compares the exact runtime class name, so FindUpgrade("TraderMetaRewardModel") matches
    /// upgrades that have a reward of that class but not of a subclass.
    /// </summary>
    List<CapitalUpgradeModel> FindUpgrade( string type )
    {
      return Settings
        .LoadEditorSettings( false )
        .capitalUpgrades
        .Where( u => u.rewards.Any( mr => mr.GetType().Name == type ) )
        .ToList();
    }
  }
}
