/*
 * Chooses world-map music and ambient in response to world blackboard events. When the map is
 * ready it plays world ambient and world music. Opening the capital plays a capital track picked
 * by how many capital structures have a level above zero, home popups switch to home ambient and
 * music, and the cycle-end sequence stops both until the cycle ends. currentCapitalClip remembers
 * the playing capital track, so an unlocked upgrade changes music only when the track would
 * differ. Scene loading sets disabled and stops the music, which blocks later StartMusic calls.
 */
using System.Linq;
using UniRx;
using UnityEngine;


namespace Rendania.Sound {
public class WorldMusicPlayer : WorldMB {
    
    // === Non serialized fields
    private bool disabled;
    private Model.Sound.SoundRef currentCapitalClip;

    private MusicManager MusicManager => MB.SoundsManager.MusicManager;

    // === Starters
    
    private void Start() {
        CallWhenMapReady(StartMusic);
        PrepareForEvents();
    }

    private void PrepareForEvents() {
        MB.Controller.OnSceneLoadingStarted
            .Subscribe(_ => Disable())
            .AddTo(this);
        WorldBlackboardService.OnCapitalFieldClicked
            .Subscribe(_ => PlayCapitalMusic())
            .AddTo(this);
        WorldBlackboardService.OnCapitalClosed
            .Subscribe(_ => PlayWorldMusic())
            .AddTo(this);
        WorldBlackboardService.CapitalUpgradeUnlocked
            .Where(_ => ShouldChangeCapitalMusic())
            .Subscribe(_ => PlayCapitalMusic())
            .AddTo(this);
        WorldBlackboardService.HomePopupRequested
            .Subscribe(_ => PlayHomeMusic())
            .AddTo(this);
        WorldBlackboardService.HomePopupCloseRequested
            .Subscribe(_ => PlayCapitalMusic())
            .AddTo(this);
        WorldBlackboardService.OnCycleEndPhase
            .Where(phase => phase == CycleEndPhase.AnimationsSequenceStartd)
            .Subscribe(_ => StopMusic())
            .AddTo(this);
        WorldBlackboardService.OnCycleEndPhase
            .Where(phase => phase == CycleEndPhase.CycleEnded)
            .Subscribe(_ => StartMusic())
            .AddTo(this);
    }

    private void StartMusic() {
        if (disabled) {
            return;
        }
        MusicManager.PlayAmbient(MB.Sounds.WorldAmbient);
        // The music is reset to normal game speed each time the world music starts.
        MusicManager.AdjustToGameSpeed(1f);
        PlayWorldMusic();
    }
    
    private void PlayCapitalMusic() {
        currentCapitalClip = GetMusicForCapital();
        
        MusicManager.PlayAmbient(MB.Sounds.WorldAmbient);
        MusicManager.PlayMusic(currentCapitalClip);
    }

    private void PlayWorldMusic() {
        // Null marks that no capital track is playing.
        currentCapitalClip = null;
        MusicManager.PlayMusic(MB.Sounds.WorldMusic);
    }

    private void PlayHomeMusic() {
        currentCapitalClip = null;
        MusicManager.PlayAmbient(MB.Sounds.HomeAmbient);
        MusicManager.PlayMusic(MB.Sounds.HomeMusic);
    }

    /// <summary>
    /// The structure count picks the track index, capped at the last level. Example: with 5 levels,
    /// 7 built structures use index 4 and none use index 0.
    /// </summary>
    private Model.Sound.SoundRef GetMusicForCapital()
        => MB.Sounds.CapitalMusicLevels[
            Mathf.Min(
                CountCapitalStrucutres(),
                MB.Sounds.CapitalMusicLevels.Length - 1
            )
        ];

    private bool ShouldChangeCapitalMusic()
        => GetMusicForCapital() != currentCapitalClip;

    private int CountCapitalStrucutres()
        => MB.Settings.capitalStructures
            .Count(s => WorldMB.CapitalService.GetStructureLevel(s) > 0);

    private void StopMusic() {
        MusicManager.StopMusic();
        MusicManager.StopAmbient();
    }
    
    private void Disable() {
        // Set before stopping, so a later cycle-end StartMusic does nothing during scene loading.
        disabled = true;
        StopMusic();
    }
}
}
