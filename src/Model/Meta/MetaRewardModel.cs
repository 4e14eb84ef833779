/*
 * Defines a colored reward label and the base reward class. A reward is queued by name through
 * MarkForConsumption. Consume records perk rewards as active before running the subclass effect,
 * while Restore reruns only the effect.
 */
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/Label")]
public class MetaRewardLabel : LabelModel {

  public Color color;

}

public abstract class MetaRewardModel : SO {

  [SerializeField] public MetaRewardLabel label;
  [SerializeField] public bool displayInResult;

  public abstract string DisplayName { get; }
  public abstract string Description { get; }
  public abstract Sprite Icon { get; }
  public abstract bool IsPerk { get; }

  protected abstract void OnConsume();
  public abstract string GetAmountText();

  public virtual bool CanInteract => false;
  public virtual void Interact() { }

  public virtual bool CanBeDrawn() { return true; }

  /// <summary>
  /// Saving runs first, so a perk reward is listed in activeRewards even when OnConsume returns
  /// early.
  /// </summary>
  public void Consume() {
    Save();
    OnConsume();
  }

  public void Restore() {
    OnConsume();
  }

  public virtual void MarkForConsumption() {
    SO.MetaStateService.Rewards.rewardsToGrant.Add(Name);
  }

  void Save() {
    if (!IsPerk) { return; }

    SO.MetaStateService.Rewards.activeRewards.Add(Name);
  }

}
}
