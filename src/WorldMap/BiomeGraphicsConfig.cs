/*
 * Asset that holds a biome's visual settings: tree tint colors for the default, highlighted and
 * out-of-range states, the grass prefab, glade fog materials and building effects. Each effect
 * list pairs a building footprint size with an effect prefab through BuildingSizeAsset. The three
 * length fields default to 2, one for each effect kind.
 */
using Rendania.Model;
using Rendania.Controller.Buildings;
using UnityEngine;
namespace Rendania.WorldMap
{
  [CreateAssetMenu(menuName = "Rendania/WorldMap/Biom Graphics")]
  public class BiomeGraphicsConfig : SO
  {
    public Color defaultTreesColor;
    public Color highlightedTreesColor;
    public Color outOfRangeTreesColor;
    [Header("Prefabs")]
    public GameObject             grassPrefab;
    public Material               gladesDefaultFogMaterial;
    public Material               rewardChaseGladeFogMaterial;
    public BuildingSizeAsset[]              footprints;
    public BuildingSizeAsset[]              buildingPlacedEffects;
    public BuildingSizeAsset[]              buildingFinishedEffects;
    public BuildingSizeAsset[]              buildingUpgradedEffects;
    public float                  buildingPlacedEffectsLenght = 2;
    public float                  buildingFinishedEffectsLenght = 2;
    public float                  buildingUpgradedEffectsLenght = 2;

    [Header("Fog")] 
    public float gladesFogOffset = 0.6f;
  }

  [System.Serializable]
  public class BuildingSizeAsset
  {
    public Vector2Int size;
    public BuildingSizeEffect     prefab;
  }
}
