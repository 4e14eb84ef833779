/*
 * Base for hook conditions used by hooked effects: subclasses supply the type, building impact,
 * drawability and amounts, while Description returns the formatted text, or the raw text when
 * formatDescription is off.
 */
using Rendania.Buildings;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Effects {
  public abstract class HookLogic : Serviceable {
    public bool startWithCurrentValue;

    [SerializeField]
    protected LocaText description;

    public bool formatDescription = true;

    public abstract HookLogicType Type { get; }
    public abstract bool HasImpactOn(BuildingModel building);
    public abstract bool CanBeDrawn();
    public abstract string GetAmountText();

    string DescriptionPreview => GetDescriptionPreview();

    public string Description => formatDescription ? FormatedDescription : description.Text;

    protected virtual string FormatedDescription => description.Text;
    protected virtual string GetDescriptionInfo => "No dynamic arguments";

    /// <summary>
    /// Zero unless a subclass exposes an amount of that kind.
    /// </summary>
    public virtual int GetIntAmount() => 0;

    public virtual float GetFloatAmount() => 0;

    /// <summary>
    /// Catches any exception from formatting, so missing data shows a placeholder.
    /// </summary>
    string GetDescriptionPreview() {
      try {
        return Description;
      } catch {
        return "- fill missing elements -";
      }
    }
  }
}
