/*
 * A perk that bundles nested effects: applying or removing it passes the same context to each of
 * them, and its texts can be read from them. The description arguments, the amount text and the
 * state preview each pick a nested effect by an index set in the asset. An index outside the
 * effects array throws when that text is read.
 */
using System;
using System.Linq;
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects
{
  /// <summary>
  /// Groups several effects under one perk. Apply and remove forward to every nested effect in
  /// array order.
  /// </summary>
  [CreateAssetMenu(menuName = "Rendania/Effects/Composite")]
  public class CompositeEffectModel : EffectModel
  {
    public override bool IsPerk => true;

    public EffectModel[] effects = new EffectModel[0];

    /// <summary>
    /// Each entry fills one description placeholder in order; for example, a first entry with
    /// sourceIndex 1 and type Amount puts effects[1]'s amount text into {0}.
    /// </summary>
    [SerializeField] TextArg[] dynamicDescriptionArgs = new TextArg[0];

    /// <summary>
    /// When this is set, the amount text comes from the nested effect at nestedAmountEffectIndex
    /// and amountText is ignored.
    /// </summary>
    [Header("Amount")]
    public bool hasNestedAmount;
    public string amountText;
    public int nestedAmountEffectIndex;

    [Header("Nested State Preview")]
    public bool hasNestedStatePreview;
    public int nestedStatePreviewEffectIndex;

    protected override string FormatedDescription => GetText(description.key, Array.ConvertAll(dynamicDescriptionArgs, GetTextArg));

    protected override string GetDescriptionInfo => $"{dynamicDescriptionArgs.Length} parameters will be taken from Dynamic Description Args";

    protected override void OnApply(EffectContextType contextType, int contextId)
    {
      foreach (var effect in effects)
        effect.Apply(contextType, contextId);
    }

    protected override void OnRemove(EffectContextType contextType, int contextId)
    {
      foreach (var effect in effects)
        effect.Remove(contextType, contextId);
    }

    /// <summary>
    /// The nested effect whose hook states the perk tooltip shows in place of this one's.
    /// </summary>
    public EffectModel GetNestedEffectForStatePreview() => effects[nestedStatePreviewEffectIndex];

    public override string GetAmountText()
      => hasNestedAmount ? effects[nestedAmountEffectIndex].GetAmountText() : amountText;

    /// <summary>
    /// A TextArgType with no case here throws NotImplementedException carrying the type's name.
    /// </summary>
    string GetTextArg(TextArg arg) =>
      arg.type switch
      {
        TextArgType.Amount => effects[arg.sourceIndex].GetAmountText(),
        TextArgType.Description => effects[arg.sourceIndex].Description,
        TextArgType.RawAmount => effects[arg.sourceIndex].GetRawAmountText(),
        TextArgType.NestedArg0 => effects[arg.sourceIndex].GetDescriptionArgument(0),
        TextArgType.NestedArg1 => effects[arg.sourceIndex].GetDescriptionArgument(1),
        TextArgType.NestedArg2 => effects[arg.sourceIndex].GetDescriptionArgument(2),
        TextArgType.NestedArg3 => effects[arg.sourceIndex].GetDescriptionArgument(3),
        _ => throw new NotImplementedException(arg.type.ToString())
      };

    protected override Sprite GetDefaultIcon() => overrideIcon;
    protected override Color GetTypeColor() => Settings.RewardColorComposite;
    /// <summary>
    /// True when at least one nested effect affects the building; an empty effects array gives
    /// false.
    /// </summary>
    public override bool HasImpactOn(BuildingModel building) => effects.Any(e => e.HasImpactOn(building));
  }
}
