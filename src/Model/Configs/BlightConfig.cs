/*
 * Asset of blight settings grouped by header: starting effects, hearth health and corruption
 * effect, post fuel, wiki and category references, timing and corruption rates, sound timers and a
 * cyst animation delay range.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Configs
{
  [CreateAssetMenu( menuName = "Rendania/Configs/Blight" )]
  public class BlightConfig : SO
  {
    [Header( "Conditions" )]
    public EffectModel[] initialEffects;

    [Header( "Corruption" )]
    public int hearthBaseHP;
    public EffectModel corruptionEffect;

    [Header( "Fuel" )]
    public GoodModel blightPostFuel;

    [Header( "Others" )]
    public WikiTopic blightWikiTopic;
    public BuildingCategoryModel blightPostCategory;
    [Header( "Logic" )]
    public float transitionDuration = 5f;
    public float blightFightersPreparationTime = 10f;
    public float corruptioPerCystPerSecond = 0.002f;
    /// <summary>
    /// This value is negative by default, unlike the positive per-second rate above.
    /// </summary>
    public int corruptionPerRemovedCyst = -50;

    [Header( "Sounds" )]
    public float timeToOpenSound = 10f;
    public float timeToOpenCompletedSound = 10f;
    public float timeToHoldSound = 5f;

    [Header( "Visual" )]
    public Vector2 cystAnimationDelayRange = new( 0, .15f );
  }
}
