/*
 * Defines a negative effect that, when applied, registers itself with the payments service
 * together with its context, so that a recurring cost in some good can be charged. The
 * PaymentModel subclasses each turn a live game counter into a number of payments. The effect also
 * carries a penalty effect, which feeds both its description arguments and whether it can be
 * drawn.
 */
using Rendania.Services;
using Rendania.Buildings;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using static Rendania.WorldConstants;

namespace Rendania.Model.Effects.Payment {
  [CreateAssetMenu(menuName = "Rendania/Effects/Payment")]
  public class PaymentEffectModel : EffectModel {
    [Header("Payment")]
    public PaymentModel payment;
    public GoodRef costPerPayment;
    public EffectModel penalty;
    public bool showEffectAsPerk;
    public int seasonsToPay = 1;

    public LabelModel typeLabel;
    public LabelModel sourceLabel;

    public override bool IsPerk => false;
    public override bool IsPositive => false;
    protected override string FormatedDescription => TryFormat(
        description.Text,
        costPerPayment.GetNameWithIcon(),
        costPerPayment.amount
    );
    protected override string GetDescriptionInfo => "{0} - good name, {1} - amount";

    protected override void OnApply(EffectContextType contextType, int contextId) {
      SO.PaymentsService.AddPayment(this, contextType, contextId);
    }

    /// <summary>
    /// Removal does nothing here, so whatever AddPayment registered stays with the payments service
    /// after the effect is removed.
    /// </summary>
    protected override void OnRemove(EffectContextType contextType, int contextId) { }

    public override string GetAmountText() => costPerPayment.amount.ToString();

    public override int GetIntAmount() => costPerPayment.amount;

    protected override Sprite GetDefaultIcon() => costPerPayment?.good?.icon;

    protected override Color GetTypeColor() => SO.Settings.RewardColorCommonNegative;

    public override bool HasImpactOn(BuildingModel building) => false;

    /// <summary>
    /// Index 2 exposes the penalty's description, which FormatedDescription does not pass; any
    /// other index falls back to the base class.
    /// </summary>
    public override string GetDescriptionArgument(int index) {
      switch (index) {
        case 0: return costPerPayment.GetNameWithIcon();
        case 1: return costPerPayment.amount.ToString();
        case 2: return penalty.Description;
        default: return base.GetDescriptionArgument(index);
      }
    }

    /// <summary>
    /// The effect can be drawn only if its penalty effect can be drawn too.
    /// </summary>
    public override bool CanBeDrawn() => base.CanBeDrawn() && penalty.CanBeDrawn();
  }

  public abstract class PaymentModel : Serviceable {
    public abstract int CalculateAmountToPay();
  }

  [System.Serializable]
  public class VillagersAmountPayment : PaymentModel {
    public int amount;

    /// <summary>
    /// Integer division truncates: 25 villagers with amount 10 gives 2, and an amount of 0 throws
    /// DivideByZeroException.
    /// </summary>
    public override int CalculateAmountToPay() => VillagersService.VillagerCount / this.amount;
  }

  [System.Serializable]
  public class YearsAmountPayment : PaymentModel {
    public int amount;

    /// <summary>
    /// Uses the same truncating division over the calendar year, so year 7 with amount 3 gives 2.
    /// </summary>
    public override int CalculateAmountToPay() => CalendarService.Year / this.amount;
  }
}
