/*
 * Abstract base for one order objective. Subclasses supply the type, icons, texts, state setup,
 * completion test and pick condition, and they receive an ObjectiveState to read or update. The
 * shared helpers turn that state into display text: they check completion first, then an active
 * comply timer, and otherwise fall back to an amount range.
 */
using Rendania.Model.Configs;
using Rendania.Services;
using System.Collections.Generic;
using UnityEngine;

namespace Rendania.Model.Orders
{
  [System.Serializable]
  public abstract class OrderLogic : Serviceable
  {
    public abstract OrderLogicType Type { get; }
    public virtual bool IsInTimeLogic => false;
    public virtual bool HasStoredAmount => false;
    public virtual int GetStoredAmount => 0;
    public abstract bool Timed { get; }
    public abstract Sprite Icon { get; }
    public abstract Sprite TypeIcon { get; }
    public abstract string DisplayName { get; }
    public abstract string Description { get; }

    public OrdersConfig Config => Settings.ordersConfig;
    protected string DoneText => GetText("GameUI_Orders_Done");

    public virtual string GetObjectiveText(ObjectiveState state) => GetAmountText(state) + " " + DisplayName;
    public abstract string GetAmountText();
    public abstract string GetAmountText(ObjectiveState state);

    public abstract void InitState(ObjectiveState state);
    public abstract bool IsCompleted(ObjectiveState state);
    public abstract void Complete();
    public abstract bool CanBePicked();

    protected string GetAmountTimeText(ObjectiveState state, float requiredTime, int requiredAmount, bool reversed = false)
    {
      if (state.completed)
        return DoneText;

      // Example: with requiredTime 60 and complyTime 15, the timer is built from the 45 seconds
      // left.
      if (state.complyTime > 0f)
        return RichTextService.GetMinSecTimer(requiredTime - state.complyTime);

      if (reversed)
        return RichTextService.GetRichReversedRangeText(state.amount, requiredAmount);

      return RichTextService.GetRichRangeText(state.amount, requiredAmount);
    }

    protected string GetAmountInTimeText(ObjectiveState state, int requiredAmount, float timeLeft)
    {
      if (state.completed)
        return DoneText;

      // Unlike the helper above, this one takes the remaining time from the caller rather than
      // from state.complyTime.
      if (state.complyTime > 0f)
        return RichTextService.GetMinSecTimer(timeLeft);

      return RichTextService.GetRichRangeText(state.amount, requiredAmount);
    }

    /// <summary>
    /// By default this reports no problems; OrderModel.GetProblems gathers these lists from every
    /// logic.
    /// </summary>
    public virtual List<string> GetProblems() => new();
  }
}
