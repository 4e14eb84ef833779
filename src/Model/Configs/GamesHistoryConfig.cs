/*
 * Asset that caps the games history at a maximum record count, 20 by default.
 */
using UnityEngine;

namespace Rendania.Model.Configs
{
  [CreateAssetMenu( menuName = "Rendania/Configs/Games History" )]
  public class GamesHistoryConfig : SO
  {
    public int maxRecords = 20;
  }
}
