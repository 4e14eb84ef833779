/*
 * Keeps perks in the state dictionary keyed by name, plus SortedPerks, a list of the same
 * PerkState objects in comparer order. Adding an existing perk raises its stacks, and removing
 * lowers them. The perk is dropped only when its last stack goes, and each change fires
 * OnPerksChanged.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Model;
using Rendania.Model.State;
using UniRx;

namespace Rendania.Services
{
  public partial class PerksService : GameService, IPerksService
  {
    PerksStateComperer perksComperer;

    public Subject<Unit> OnPerksChanged { get; } = new();

    public Dictionary<string, PerkState> Perks => Serviceable.StateService.Effects.perks;
    public List<PerkState> SortedPerks { get; private set; }

    protected override IService[] GetDependencies() => new IService[] { Serviceable.StateService };

    /// <summary>
    /// The comparer must exist before Sort runs. SortedPerks is rebuilt from state on every load.
    /// </summary>
    protected override UniTask OnLoading() {

      CreateComperer();
      RestoreSortedPerks();
      Sort();

      return UniTask.CompletedTask;
    }

    void CreateComperer() {
      perksComperer = new(Serviceable.Settings);
    }

    void RestoreSortedPerks() {
      SortedPerks = Perks.Values.ToList();
    }

    public void AddPerk(string name, bool hidden) {
      if (!HasPerk(name)) {
        AddToLists(CreatePerkState(name, hidden));
        return;
      }

      // Re-adding a perk ignores the hidden argument, so the existing state keeps its value.
      Perks[name].stacks++;
      DispatchEvent();
    }

    PerkState CreatePerkState(string name, bool hidden) => new PerkState {
      name = name,
      hidden = hidden
    };

    public void RemovePerk(string name) {
      if (!HasPerk(name)) {
        Log.Warning($"Can't remove {name} - it's not registred perk!");
        return;
      }

      PerkState state = Perks[name];
      // A perk with one stack or fewer is removed entirely.
      if (state.stacks > 1) {
        state.stacks--;
        DispatchEvent();
        return;
      }

      RemoveFromLists(state);
    }

    public int GetStacks(string name) {
      if (!HasPerk(name))
        return 0;

      return Perks[name].stacks;
    }

    public bool HasPerk(string name) => Perks.ContainsKey(name);
    public bool HasPerk(EffectModel model) => HasPerk(model.Name);

    void AddToLists(PerkState state) {
      Perks.Add(state.name, state);
      SortedPerks.Add(state);
      Sort();
      DispatchEvent();
    }

    /// <summary>
    /// No re-sort is needed here, because List.Remove keeps the order of the remaining entries.
    /// </summary>
    void RemoveFromLists(PerkState state) {
      Perks.Remove(state.name);
      SortedPerks.Remove(state);
      DispatchEvent();
    }

    void Sort() {
      SortedPerks.Sort(perksComperer);
    }

    void DispatchEvent() => OnPerksChanged.OnNext();
  }
}
