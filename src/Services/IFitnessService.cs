/*
 * Declares Fits overloads for building, effect, order and relic models, a no-grass query, and
 * calls to add and remove locked-effect ModelTags.
 */
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Model.Effects;
using Rendania.Model.Meta;
using UniRx;

namespace Rendania.Services
{
    public interface IFitnessService : IGameService, IService
    {
        bool Fits(BuildingModel building);
        bool Fits(EffectModel effect);
        bool Fits(Model.Orders.OrderModel order);
        bool Fits(RelicModel relic);
        bool NoGrassOnMap();

        void AddLockedEffectsTag(ModelTag tag);
        void RemoveLockedEffectsTag(ModelTag tag);
    }
}
