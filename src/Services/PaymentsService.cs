/*
 * Tracks payments owed under payment effects. Each effect adds a state holding the goods to pay, a
 * penalty effect, an auto-payment mode from client prefs and a due date some seasons ahead. On
 * each season change, handled a frame late, a due state is paid if its mode is not None and
 * storage holds the goods; otherwise the penalty is applied. A slow update every 0.1 seconds,
 * following the game time scale, pays Instant-mode states as soon as the goods are available.
 * Paying and penalising both remove the state and fire OnPaymentsChanged.
 */
using Cysharp.Threading.Tasks;
using Rendania.Model;
using Rendania.Model.Effects;
using Rendania.Model.Effects.Payment;
using Rendania.Model.State;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Services
{
    public class PaymentsService : GameService, IPaymentsService
    {
        public Subject<Unit> OnPaymentsChanged { get; } = new();

        private List<PaymentState> States => Serviceable.StateService.Effects.payments;

        protected override Cysharp.Threading.Tasks.UniTask OnLoading()
        {
            SetUpSlowUpdate(SelfUpdate, 0.1f, ignoreTimeScale: false);
            AddServicesLoadingCallback(PrepareForSeason);
            return base.OnLoading();
        }

        private void PrepareForSeason()
        {
            // A season change is handled one frame late, through DelayFrame(1).
            Serviceable.CalendarService.OnSeasonChanged.DelayFrame(1)
                .Subscribe(OnSeasonChanged)
                .AddTo(DestroyToken);

            // Also runs once for the current season at load, so payments already due are settled
            // immediately.
            OnSeasonChanged(Serviceable.CalendarService.Season);
        }

        public void AddPayment(PaymentEffectModel model, EffectContextType contextType, int contextId)
        {
            CreateNewPayment(model, contextType, contextId);
        }

        private void CreateNewPayment(PaymentEffectModel model, EffectContextType contextType, int contextId)
        {
            States.Add(CreateNewState(model, contextType, contextId));

            DispatchChangeEvent();
        }

        /// <summary>
        /// The amount and due date are fixed when the state is created, and later changes to the
        /// model do not alter them.
        /// </summary>
        private PaymentState CreateNewState(PaymentEffectModel model, EffectContextType contextType, int contextId) =>
            new()
            {
                model = model.Name,
                penaltyModel = model.penalty.Name,
                payment = new Good(model.costPerPayment.Name, CalculatePaymentAmountFor(model)),
                autoPaymentType = (AutoPaymentType)Serviceable.ClientPrefsService.DefaultAutoPayment.Value,
                contextType = contextType,
                contextId = contextId,
                dueDate = CalculateDueDateFor(model)
            };

        public void Pay(PaymentState state)
        {
            if (DebugModes.Assertions)
            {
                // Callers must check CanPay; the removal from storage assumes the goods are
                // present.
                Assert.IsTrue(CanPay(state), $"Can't pay {state.payment} due {state.dueDate}");
            }

            Log.Info($"[Pay] {state.payment} due {state.dueDate} was  paid on time");

            RemoveGoods(state);
            ClearState(state);
            DispatchChangeEvent();
        }

        private void Penalize(PaymentState state)
        {
            Log.Info($"[Pay] {state.payment} due {state.dueDate} was not paid on time and {state.penaltyModel} will be applied");

            // The state is removed before the penalty effect is applied.
            ClearState(state);
            ApplyPenalty(state);
            DispatchChangeEvent();
        }

        private void ApplyPenalty(PaymentState state)
        {
            // showEffectAsPerk decides whether the penalty is applied as a perk or consumed
            // without showing as one.
            if (GetModel(state).showEffectAsPerk)
            {
                Serviceable.Settings.GetEffect(state.penaltyModel).Apply(state.contextType, state.contextId);
            }
            else
            {
                Serviceable.Settings.GetEffect(state.penaltyModel).ConsumeAsNonPerk(state.contextType, state.contextId);
            }

        }

        private void RemoveGoods(PaymentState state) =>
            Serviceable.StorageService.Main.Remove(state.payment);

        private void ClearState(PaymentState state) =>
            States.Remove(state);

        public bool CanPay(PaymentState state) =>
            Serviceable.StorageService.Main.IsAvailable(state.payment);

        public PaymentEffectModel GetModel(PaymentState state) =>
            Serviceable.Settings.GetEffect(state.model) as PaymentEffectModel;

        /// <summary>
        /// Example: CalculateAmountToPay returns 3 and costPerPayment.amount is 5, so 15 goods are
        /// due.
        /// </summary>
        private int CalculatePaymentAmountFor(PaymentEffectModel model) =>
            model.payment.CalculateAmountToPay() * model.costPerPayment.amount;

        /// <summary>
        /// The due date is seasonsToPay + 1 seasons after the current season. For example,
        /// seasonsToPay 2 gives a date three seasons ahead, checked by IsDue at each season change.
        /// </summary>
        private GameDate CalculateDueDateFor(PaymentEffectModel model)
        {
            GameDate date = new GameDate(Serviceable.CalendarService.Year, Serviceable.CalendarService.Season);
            for (int i = 0; i < model.seasonsToPay + 1; i++)
            {
                date.AddSeason();
            }

            return date;
        }

        private bool IsDue(PaymentState state) =>
            Serviceable.CalendarService.GameDate >= state.dueDate;

        private void DispatchChangeEvent() =>
            OnPaymentsChanged.OnNext();

        private void OnSeasonChanged(Season season)
        {
            for (int i = 0; i < States.Count; i++)
            {
                if (IsDue(States[i]))
                {
                    if (States[i].autoPaymentType != AutoPaymentType.None && CanPay(States[i]))
                    {
                        // Pay removes the state at index i, so States[i--] reads the current
                        // element and steps back. The next iteration then revisits the element
                        // that shifted into i. Penalize below relies on the same step.
                        Pay(States[i--]);
                    }
                    else
                    {
                        Penalize(States[i--]);
                    }
                }
            }
        }

        private void SelfUpdate()
        {
            for (int i = 0; i < States.Count; i++)
            {
                if (States[i].autoPaymentType == AutoPaymentType.Instant && CanPay(States[i]))
                {
                    // Same removal handling as in OnSeasonChanged; only Instant-mode states are
                    // paid here.
                    Pay(States[i--]);
                }
            }
        }
    }
}
