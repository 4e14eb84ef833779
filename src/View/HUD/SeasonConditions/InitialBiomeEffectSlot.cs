/*
 * Shows one biome effect in a reward slot and flags it as new while its name is absent from the
 * meta state's played world effects. SetUp reads that flag before recording the name, so the
 * marker appears only the first time an effect is shown.
 */
using Rendania.Model;
using UnityEngine;

namespace Rendania.View.HUD.SeasonConditions
{
  public class InitialBiomeEffectSlot : GameMB
  {
    [SerializeField] NamedRewardSlot slot;
    [SerializeField] GameObject marker;
    EffectModel effect;

    public void SetUp(EffectModel effect, bool isPositive)
    {
      this.effect = effect;
      slot.SetUp(effect, isPositive);
      // This check must come before SaveEffectAsPlayed; in the other order the marker would never
      // be visible.
      marker.SetActive(!WasEverPlayed());
      SaveEffectAsPlayed();
      SetActive(true);
    }

    private bool WasEverPlayed()
    {
      return MetaStateService.Gameplay.playedWorldEffects.Contains(effect.Name);
    }

    private void SaveEffectAsPlayed()
    {
      // Skips a name that is already present, so each effect name is added once.
      if (WasEverPlayed()) return;
      MetaStateService.Gameplay.playedWorldEffects.Add(effect.Name);
    }

    private void EditorSetUp()
    {
      this.EnsureComponent(slot, out slot);
      EnsureComponent(marker, out marker, "Marker");
    }
  }
}
