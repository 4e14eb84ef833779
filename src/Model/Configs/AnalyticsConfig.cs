/*
 * Asset of analytics switches, the Ftue building and profession, a flag for experimental builds
 * and an event batch size of 16 by default.
 */
using UnityEngine;

namespace Rendania.Model.Configs
{
  [CreateAssetMenu( menuName = "Rendania/Configs/Analytics" )]
  public class AnalyticsConfig : SO
  {
    [Header( "Global" )]
    public bool forceActive;

    public bool logEvents;

    [Header( "Ftue" )]
    public Buildings.BuildingModel ftueBuilding;
    public ProfessionModel ftueProfession;

    public bool forceActiveExperimentalBuilds = true;

    public int batchSize = 16;

  }
}
