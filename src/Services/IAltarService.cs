/*
 * An IGameService contract for altar effects. Callers can ask whether an effect is an upgrade or
 * affordable, read its meta and villager prices, toggle which races, meta currencies and villagers
 * are allowed, and pick an effect. UniRx subjects push notices when the pick or the allowances
 * change, so views can subscribe rather than poll.
 */
using Rendania.Model;
using UniRx;

namespace Rendania.Services
{
  public interface IAltarService : IGameService
  {
    Subject<Unit> OnPickChanged { get; }
    Subject<Unit> OnAllowedResourcesChanged { get; }
    Subject<bool> OnVillagersAllowedChanged { get; }

    bool HasActivePick();
    bool IsUpgrade(AltarEffectModel model);
    bool CanBuy(AltarEffectModel model);
    int SumAllowedMetaValue();
    int SumAllowedRaces();
    int GetFullMetaPriceFor(AltarEffectModel model);
    int GetVillagersPriceFor(AltarEffectModel model);
    bool IsAllowed(RaceModel race);
    bool IsAllowed(MetaCurrencyModel currency);
    void Switch(RaceModel race);
    void Switch(MetaCurrencyModel currency);
    void SwitchVillagersAllowed();
    bool AreVillagersAllowed();
    void Pick(AltarEffectModel model);
    bool HasChargeFor(int index);

    void DebugApply(AltarEffectModel effect);
  }
}
