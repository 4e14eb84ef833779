/*
 * Resolve effect asset with a signed resolve value, stacking flags and a scope type. IsLocal is
 * true for every type except Global and Race, so any other ResolveEffectType value counts as
 * local.
 */
using UnityEngine;

namespace Rendania.Model
{
  [CreateAssetMenu(menuName = "Resolve Effect")]
  public class ResolveEffectModel : SO, IPreviewableModel
  {
    public Sprite icon;
    public LocaText displayName;
    public LocaText description;
    public LabelModel label;
    public int resolve;
    public bool stacks;
    public bool removedByStack;
    public bool displayAsInfinite;
    public ResolveEffectType type;

    Sprite IPreviewableModel.Icon => icon;

    public bool IsLocal()
    {
      return type != ResolveEffectType.Global && type != ResolveEffectType.Race;
    }

    string NewName
    {
      get => Name;
      set => Rename(value);
    }

    public override string ToString()
    {
      return Name;
    }
  }
}
