/*
 * Plain state records for orders, serialized with Newtonsoft.Json. BaseOrderState holds timing
 * flags and per-objective state. OrderState adds the chosen model, tier and logic set plus
 * picking, tracking and failure data, and OrderPickState records each offered option. Computed
 * properties carry JsonIgnore, so only fields are saved.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Rendania.Model.Orders
{
  public class BaseOrderState
  {

    public float startTime;
    public float completedTime;
    public bool started;
    public bool complied;
    public bool completed;
    public bool anyObjectiveTimed;

    public ObjectiveState[] objectives;
  }

  public class OrderState : BaseOrderState, IPickState
  {
    [JsonIgnore] public int Id => id;
    [JsonIgnore] public PickStateType Type => PickStateType.Order;
    /// <summary>
    /// Counts the offered picks not marked failed; picks must be non-null.
    /// </summary>
    [JsonIgnore] public int OptionsAmount => picks.Count(o => !o.failed);

    public string model;
    public string tierModel;
    public int setIndex;
    public int seed;
    public OrderDifficulty difficulty;
    public int id;
    public bool picked;
    public bool seen;
    public bool tracked;
    public bool shouldBeFailable;

    public float timeLeft;
    public bool isFailed;

    public string analyticsType;
    public List<OrderPickState> picks;
  }

  public class ObjectiveState
  {
    public OrderLogicType type;
    public int amount;
    public float initTime;
    public float floatAmount;
    public bool completed;

    public bool canCount;
    public bool complying;
    public float complyTime;

    /// <summary>
    /// Copies every field except initTime. IsSame below compares the same set of fields, so a
    /// freshly copied target tests as the same.
    /// </summary>
    public void CopyTo(ObjectiveState target)
    {
      target.type = type;
      target.amount = amount;
      target.floatAmount = floatAmount;
      target.completed = completed;
      target.canCount = canCount;
      target.complying = complying;
      target.complyTime = complyTime;
    }

    public bool IsSame(ObjectiveState target)
    {
      return target.type == type
        && target.amount == amount
        && target.floatAmount == floatAmount
        && target.completed == completed
        && target.canCount == canCount
        && target.complying == complying
        && target.complyTime == complyTime;
    }
  }

  public class OrderPickState
  {
    public string model;
    public int setIndex;
    public float firstSeenTime;
    public bool failed;
  }
}
