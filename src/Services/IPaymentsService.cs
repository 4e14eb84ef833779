/*
 * Handles payment effects. It adds a payment for an effect context given by type and id, checks
 * and pays a payment state, finds its model, and signals changes through a subject.
 */
using Rendania.Model.Effects;
using Rendania.Model.Effects.Payment;
using Rendania.Model.State;
using UniRx;

namespace Rendania.Services
{
    public interface IPaymentsService : IGameService, IService
    {
        Subject<Unit> OnPaymentsChanged { get; }

        void AddPayment(PaymentEffectModel model, EffectContextType contextType, int contextId);
        void Pay(PaymentState state);
        bool CanPay(PaymentState state);
        PaymentEffectModel GetModel(PaymentState state);
    }
}
