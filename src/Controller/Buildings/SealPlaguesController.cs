/*
 * In sealed biomes, this applies one seal effect when Storm begins and removes it when Spring
 * begins. The next effect is chosen in advance and kept in SealGameState, together with the
 * current effect and the list of used ones. Each pick comes from the effect level for a given
 * year, is limited to effects that FitnessService accepts, and prefers unused ones. Effects use
 * the Building context with the id of the first seal, or of the main hearth when there is no seal.
 * A reported game result removes an effect that is still active.
 */
using System.Linq;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Model.Effects;
using Rendania.Model.State;
using Rendania.Services;
using UniRx;

namespace Rendania.Controller.Buildings
{
public class SealPlaguesController : GameMB
{
    private SealGameState State => StateService.SealGame;
    private SealModel SealModel => BiomeService.Difficulty.inGameSeal;

    private void Start()
    {
        CallWhenGameReady(SetUp);
    }

    private void SetUp()
    {
        if(!GameSealService.IsSealedBiome())
            return;
        
        PrepareForEvents();
        EnsureNextEffect();
    }

    private void EnsureNextEffect()
    {
        // An already chosen next effect is kept. Only a missing one is generated, using level
        // index 1.
        if (State.nextEffect.IsNotNone())
            return;
        
        GenerateNextEffect(1);
    }

    private void PrepareForEvents()
    {
        CalendarService.OnSeasonChanged
            .Where(_ => !ReputationService.IsGameFinished())
            .Subscribe(OnSeasonChanged)
            .AddTo(this);
        
        // Only fires while an effect is active, so the handler always has an effect to remove.
        ReputationService.OnGameResult
            .Where(HasActiveEffect)
            .Subscribe(OnGameWon)
            .AddTo(this);
    }

    private void OnSeasonChanged(Season season)
    {
        switch (season)
        {
            case Season.Storm:
                ApplyNextEffect();
                break;
            case Season.Spring:
                RemoveCurrentEffect();
                break;
        }
    }

    private void RemoveCurrentEffect()
    {
        if (State.currentEffect.IsNotNone())
        {
            MB.Settings.GetEffect(State.currentEffect).Remove(EffectContextType.Building, GetContextId());
        }

        State.currentEffect = null;
        PlayRemoveSound();
    }

    private void ApplyNextEffect()
    {
        // nextEffect becomes current even when none was found. In that case nothing is applied or
        // recorded as used.
        State.currentEffect = State.nextEffect;

        if (State.currentEffect.IsNotNone())
        {
            MB.Settings.GetEffect(State.currentEffect).Apply(EffectContextType.Building, GetContextId());
            State.usedEffects.Add(State.currentEffect);
        }
        
        // The next effect is picked from the following year's level. Example: in year 2 it comes
        // from effectsLevels[3], or from the last level if index 3 does not exist.
        GenerateNextEffect(CalendarService.Year + 1);
        PlayApplySound();
    }

    private void GenerateNextEffect(int year)
    {
        var next = GetEffectFrom(GetCurrentLevel(year));
        State.nextEffect = next;
    }

    private string GetEffectFrom(SealEffectLevel level)
    {
        // Returns null when no effect of the level fits, which leaves the next storm without an
        // effect.
        var allowed = level.effects.Where(FitnessService.Fits);
        if (allowed.Count() == 0)
            return null;
        
        var notUsed = allowed.Where(e => !State.usedEffects.Contains(e.Name));

        if (notUsed.Count() > 0)
            return notUsed.ToArray().RandomElement().Name;

        // Once every allowed effect has been used, the used list is cleared and the pick is made
        // from all allowed effects, so the cycle starts over.
        State.usedEffects.Clear();
        return allowed.ToArray().RandomElement().Name;
    }

    private SealEffectLevel GetCurrentLevel(int year)
    {
        // Years past the end use the last level. Example: with 3 levels, year 5 uses
        // effectsLevels[2].
        if (!SealModel.effectsLevels.HasIndex(year))
            return SealModel.effectsLevels.Last();

        return SealModel.effectsLevels[year];
    }

    private int GetContextId()
    {
        // Falls back to the main hearth's id when no seal building exists yet.
        if (BuildingsService.Seals.Count <= 0)
            return BuildingsService.GetMainHearth().Id;
        
        return BuildingsService.Seals.Values.First().Id;
    }

    private bool HasActiveEffect()
    {
        return State.currentEffect.IsNotNone();
    }

    private void OnGameWon()
    {
        MB.Settings.GetEffect(State.currentEffect).Remove(EffectContextType.Building, GetContextId());
    }

    private void PlayApplySound()
    {
        MB.SoundsManager.PlaySoundEffect(MB.Sounds.SealPlagueStart);
    }
    
    private void PlayRemoveSound()
    {
        MB.SoundsManager.PlaySoundEffect(MB.Sounds.SealPlagueEnd);
    }
}
}
