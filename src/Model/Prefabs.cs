/*
 * Settings asset that gathers shared materials, default good prefabs, icons and colors in one
 * place. The season icons and colors are private serialized fields, reachable only through
 * GetIconFor and GetColorFor. Each of those maps the three seasons to their fields and throws
 * NotImplementedException for any other value. GetDarkColorForAmount picks one of the three common
 * colors from the sign of an amount.
 */
using System;
using UnityEngine;

namespace Rendania.Model
{
  [CreateAssetMenu(menuName = "Rendania/Settings/Prefabs")]
  public class Prefabs : SO
  {
    public Material SpriteDefaultMaterial;
    public Material SpriteOverlayMaterial;
    public Material UIGreyscaleMaterial;
    public Material UIDarkGreyscaleMaterial;
    public Material UIGreenGreyscaleMaterial;
    public Material UIRedGreyscaleMaterial;
    public Material UISepiaMaterial;

    public GameObject DefaultGoodPrefab;
    public Buildings.GoodsPile DefaultGoodsPilePrefab;

    public Sprite ReputationIcon;
    public Sprite NegativeReputationIcon;
    public Sprite LockedIcon;

    public Color effectPositiveGlow;
    public Color effectNegativeGlow;

    /// <summary>
    /// Private but serialized, so these are set in the inspector and read only through the season
    /// switch methods below.
    /// </summary>
    [SerializeField] Sprite drizzleIcon;
    [SerializeField] Sprite clearanceIcon;
    [SerializeField] Sprite stormIcon;
    [SerializeField] Color drizzleColor;
    [SerializeField] Color clearanceColor;
    [SerializeField] Color stormColor;

    [Header("Common Colors")]
    public Color LightRed = new Color(.792f, .325f, .325f, 1f);
    public Color LightGreen = new Color(.678f, 1f, .184f, 1f);
    public Color LightYellow = new Color(.924f, .648f, .152f, 1f);

    [Header("Popups Colors")]
    public Color popupInitialBlendColor;
    public Color popupBlendColor;

    [Header("Perks Colors")]
    public Color commonColor;
    public Color uncommonColor;
    public Color rareColor;
    public Color epicColor;
    public Color legendaryColor;
    public Color mythicColor;

    [Header("Villagers Icons")]
    public Sprite villagerBreakIcon;
    public Sprite villagerProductionIcon;
    public Sprite villagerMovingIcon;
    public Sprite villagerTransportingIcon;
    public Sprite villagerIdleIcon;
    public Sprite villagerFireIcon;

    [Header("Races Dual Icons")]
    public Sprite raceUnknownRoundIcon;
    public Sprite defaultWorkplaceIcon;

    [Header("Automaton Icons")]
    public Sprite automatonRoundIcon;

    [Header("Text Icons")]
    public string tradeCurrencyAlphaIconText = "<sprite name=\"amber_a\">";

    /// <summary>
    /// Serializable pairing of several races with a single icon, editable inline in the inspector.
    /// </summary>
    [Serializable]
    public class DualRaceIcon
    {
      public RaceModel[] races;
      public Sprite icon;
    }

    /// <summary>
    /// Only the sign of the amount matters: 3 gives LightGreen, -2 gives LightRed, and exactly 0
    /// gives LightYellow.
    /// </summary>
    public Color GetDarkColorForAmount(int amount)
    {
      if (amount > 0) return LightGreen;
      if (amount < 0) return LightRed;
      return LightYellow;
    }

    public Sprite GetIconFor(Season season)
    {
      switch (season)
      {
        case Season.Drizzle:
          return drizzleIcon;
        case Season.Clearance:
          return clearanceIcon;
        case Season.Storm:
          return stormIcon;
      }

      // Reached only for a Season value outside the three cases, such as an integer cast to
      // Season.
      throw new NotImplementedException(season.ToString());
    }

    public Color GetColorFor(Season season)
    {
      switch (season)
      {
        case Season.Drizzle:
          return drizzleColor;
        case Season.Clearance:
          return clearanceColor;
        case Season.Storm:
          return stormColor;
      }

      // Same fallback as GetIconFor, so both lookups fail the same way on an unknown season.
      throw new NotImplementedException(season.ToString());
    }
  }
}
