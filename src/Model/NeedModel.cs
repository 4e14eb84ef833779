/*
 * Need asset that bundles a presentation, a category and a resolve effect, plus flags for
 * prohibition and for requiring an institution. The display name is the effect's localized text,
 * and the description is built by the presentation from that effect. The preview icon also comes
 * from the presentation.
 */
using Rendania.Model.Needs;
using UnityEngine;

namespace Rendania.Model
{
  [CreateAssetMenu(menuName = "Rendania/Need")]
  public class NeedModel : SO, IPreviewableModel
  {
    public int order;
    public bool isVisible = true;
    public NeedPresentationModel presentation;
    public NeedCategoryModel category;
    public ResolveEffectModel effect;

    [Header("Consumption Control")]
    public bool canBeProhibited;
    public bool requiresInstitution;
    /// <summary>
    /// Marked AllowedNull, so code reading it must handle a need that has no reference good.
    /// </summary>
    [AllowedNull] public GoodModel referenceGood;
    [AllowedNull] public ResolveEffectModel equalProhibitionPenalty;
    [AllowedNull] public ResolveEffectModel unfairProhibitionPenalty;

    public string DisplayName => effect.displayName.Text;
    public string Description => presentation.GetDescription(effect);
    public LocaText OrderDescription => presentation.orderDescription;

    Sprite IPreviewableModel.Icon => GetIcon();

    string NewName
    {
      get => Name;
      set => Rename(value);
    }

    /// <summary>
    /// The null-conditional returns a null icon instead of throwing when no presentation is
    /// assigned.
    /// </summary>
    Sprite GetIcon() => presentation?.GetIcon();

    public override string ToString()
    {
      return Name;
    }
  }
}
