/*
 * Holds the designer-set data shared by every building type: category and shop settings,
 * construction speed and cost, footprint and allowed terrain, and flags for rotating, destroying,
 * moving and ruining. It also holds icon-generation and effect options. Subclasses supply the
 * prefab, the profession and the production flag, and may override the virtual members for order,
 * color, descriptions and goods sources. Several interfaces are implemented explicitly and mapped
 * to the public fields. Editor helpers rebuild the footprint or fill in a moving cost and mark the
 * asset dirty. GetProblems reports footprint inconsistencies.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Rendania.Model;
using UnityEngine;

namespace Rendania.Buildings
{
  /// <summary>
  /// Basic class containing data common to all types of Buildings.
  /// </summary>
  public abstract class BuildingModel : SO, IPreviewableModel, IModel, IMapObjectModel, IValidable
  {
    #region Categories

    protected const string CategoryConstruction = "Construction";
    protected const string CategoryBuilding = "Building";
    protected const string CategoryMeta = "Meta";

    #endregion


    #region Constants

    protected const string BuildingsPrefabPath = "Assets/Prefabs/Buildings";

    #endregion

    #region Serialized Private

    public Sprite icon;
    public BuildingCategoryModel category;
    public bool hasCustomPlacingSound;

    public int maxAmount;
    [SerializeField] private int order;

    public float constructionPerSec = 0.2f;
    /// <summary>
    /// Read only through RequiresConstruction, which the construction debug mode can override.
    /// </summary>
    [SerializeField] private bool requiresConstruction = true;
    public bool refundMaterials = true;
    public float baseRefundRate = 1f;
    public int maxBuilders = 4;
    public bool blockRequiredGoodsScaling;
    /// <summary>
    /// These are the base amounts that GetRequiredGoods copies and optionally scales.
    /// </summary>
    public GoodRef[] requiredGoods;

    public bool isInShop = true;
    /// <summary>
    /// Must agree with footprintMap's width and height; GetProblems reports a mismatch.
    /// SetRegularFootprint rebuilds the map from this size.
    /// </summary>
    public Vector2Int size;
    public FootprintMap footprintMap;
    public FieldType[] allowedTerrains = { FieldType.Sand, FieldType.Grass };
    public bool showDebugName;

    public LocaText displayName;
    [SerializeField]
    protected LocaText description;
    public LabelModel displayLabel;

    [AllowedNull]
    public BuildingModel replaces;

    public int progressScore;

    public bool isActive = true;
    public bool canRotate = true;
    public bool destroyable = true;
    public bool showPopupToDestroy = true;
    public bool destroyableByEffects = true;
    public bool traversable;

    public bool repeatable;
    public bool canBeRuined;
    [AllowedNull]
    public RelicModel ruin;

    public bool movable;
    /// <summary>
    /// Counts as a real cost only when it names a good and has a positive amount; see
    /// HasMovingCost.
    /// </summary>
    public GoodRef movingCost;
    public bool movableWithEffects = true;
    public bool canBeMovedBetween = true;

    public bool canHaveShortcut;
    public bool hideAsSource;

    public float iconXOffset;
    public float iconSizeOffset;
    public int waitFramesForIcon;
    [HeaderAttribute("Icon Generation")]
    public float prefabHeight = 0.85f;

    [HeaderAttribute("Effects")]
    public bool useFootprintGraphic = true;
    public bool showPlacedEffect = true;
    public bool showFinishedEffect = true;

    [HeaderAttribute("Editor")]
    public bool skipOnExport;
    public bool skipIconGeneration;

    public BuildingTagModel[] tags;
    public ModelTag[] usabilityTags;
    public bool initiallyEssential = true;
    public bool canBePicked = true;
    public Vector2Int costRange = new Vector2Int(1, 3);

    #endregion


    #region Fields and properties

    public abstract Building Prefab { get; }

    public abstract ProfessionModel Profession { get; }

    public abstract bool IsProductionBuilding { get; }

    Sprite IPreviewableModel.Icon => icon;

    bool IModel.IsActive => isActive;

    public virtual bool HasProductionStorage => false;

    public virtual int Order => order;

    /// <summary>
    /// Taken from the assigned category, so reading it requires category to be set.
    /// </summary>
    public virtual Color Color => category.color;

    public virtual int WorkplacesCount => 0;

    /// <summary>
    /// Debug construction mode forces false. For example, requiresConstruction true with
    /// DebugModes.Construction on yields false.
    /// </summary>
    public bool RequiresConstruction => !DebugModes.Construction && requiresConstruction;

    public virtual string Description => description.Text;

    public virtual string ListDescription => Description;

    public virtual string AggregationName => Name;

    /// <summary>
    /// The map-object width and height come from size, not from the footprint map.
    /// </summary>
    int IMapObjectModel.Width => size.x;

    int IMapObjectModel.Height => size.y;

    FieldType[] IMapObjectModel.AllowedTerrains => allowedTerrains;

    #endregion


    public virtual bool IsSourceOf(GoodModel good) => false;

    public virtual RecipeGradeModel GetGradeOf(GoodModel good) => null;

    /// <summary>
    /// Null-tolerant: a missing GoodRef or good yields false, and so does an amount of 0.
    /// </summary>
    public bool HasMovingCost() => movingCost?.good != null && movingCost.amount > 0;

    /// <summary>
    /// The lookup is rotation-aware. Any footprint cell whose type is not None counts as blocking.
    /// </summary>
    public bool BlocksField(int x, int y, int rotation) => footprintMap.Get(x, y, rotation) != FieldType.None;

    public Vector2Int TransformField(int x, int y, int rotation) => footprintMap.TransformField(x, y, rotation);

    /// <summary>
    /// Appends one good entry to a production list. With list set, each entry starts on a new line.
    /// A comma follows every entry except the last: for count 3, entries i=0 and i=1 get one and
    /// i=2 does not.
    /// </summary>
    protected void AppendProductionList(StringBuilder sb, RecipeModel model, GoodRef good, int i, int count, bool list)
    {
      if (list)
      {
        sb.AppendLine();
      }
      // The good's name is lowercased to form the TextMeshPro sprite tag.
      sb.Append($" <sprite name={good.Name.ToLowerInvariant()}> ");
      sb.Append($"{good.DisplayName}");
      // The grade icon is added only when the recipe's grade defines a text icon.
      if (model.grade.textIcon != null)
      {
        sb.Append($" ({model.grade.GetTMPIcon()})");
      }
      if (i < count - 1)
      {
        sb.Append(',');
      }
    }

    /// <summary>
    /// Returns a new array each call, with one Good per requiredGoods entry in the same order. Each
    /// entry is multiplied by rate unless scaling is blocked. With blocking set, a rate of 2 still
    /// returns the unscaled amounts.
    /// </summary>
    public virtual Good[] GetRequiredGoods(float rate)
    {
      Good[] goods = new Good[requiredGoods.Length];
      for (int i = 0; i < requiredGoods.Length; i++)
      {
        goods[i] = blockRequiredGoodsScaling ? requiredGoods[i].ToGood() : requiredGoods[i].ToGood() * rate;
      }
      return goods;
    }

    /// <summary>
    /// Fills in a moving cost only when none exists or it names no good. The good is looked up by
    /// name in the editor settings, and the amount keeps GoodRef's default.
    /// </summary>
    private void SetNoneCost()
    {
      if (movingCost == null || movingCost.good == null)
      {
        movingCost = new GoodRef();
        movingCost.good = Settings.LoadEditorSettings(false).GetGood("[Mat Raw] Wood");
        SetAsDirty();
      }
    }

    /// <summary>
    /// Replaces any custom footprint with a full rectangle of Sand cells matching size. For
    /// example, size (2,3) gives width 2, height 3 and 6 Sand fields, which passes every footprint
    /// check below. The previous shape is lost.
    /// </summary>
    public void SetRegularFootprint()
    {
      footprintMap.width = size.x;
      footprintMap.height = size.y;
      footprintMap.fields = new FieldType[size.x * size.y];

      for (int i = 0; i < footprintMap.fields.Length; i++)
      {
        footprintMap.fields[i] = FieldType.Sand;
      }

      SetAsDirty();
    }

    #region Drawer functions

    private string NewName { get => Name; set => Rename(value); }

    private void Delete() => DeleteSO();

    #endregion


    #region Problem detection
    /// <summary>
    /// Subclasses can override this to add their own checks. An empty list means no problem was
    /// found.
    /// </summary>
    public virtual List<string> GetProblems()
    {
      List<string> problems = new();
      CheckForFootprintProblems(problems);
      return problems;
    }

    /// <summary>
    /// The three checks are independent, so several can be reported at once. For example, size
    /// (2,2) with a 3x2 map holding 6 fields reports only the width mismatch.
    /// </summary>
    private void CheckForFootprintProblems(List<string> problems)
    {
      if (size.x != footprintMap.width)
      {
        problems.Add("Size X is not equal to footprint width");
      }
      if (size.y != footprintMap.height)
      {
        problems.Add("Size Y is not equal to footprint height");
      }
      if (footprintMap.width * footprintMap.height != footprintMap.fields.Length)
      {
        problems.Add("Footprint has incorrect number of fields");
      }
    }

    #endregion
  }
}
