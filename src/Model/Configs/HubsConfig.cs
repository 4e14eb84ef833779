/*
 * Asset of icons and localized names and descriptions for the population and institutions hubs,
 * plus a name and description for decorations.
 */
using UnityEngine;

namespace Rendania.Model.Configs
{
  [CreateAssetMenu( menuName = "Rendania/Configs/Hubs" )]
  public class HubsConfig : SO
  {
    public Sprite populationIcon;
    public LocaText populationName;
    public LocaText populationDesc;

    public Sprite institutionsIcon;
    public LocaText institutionsName;
    public LocaText institutionsDesc;

    public LocaText decorationsName;
    public LocaText decorationsDesc;
  }
}
