/*
 * Plays UI and gameplay sound effects and reuses AudioSources from two pools: 2D sources are
 * components on this object, and 3D sources are child objects configured from a preset. Button
 * sounds share one fixed source. Every other effect gets a pooled source, is tracked per model in
 * playedSounds, and is switched off by an async task after the clip length, after a given
 * duration, or after a predicate plus a fade-out. A SlowUpdate loop every 0.1 s returns disabled
 * sources to their pool, fades muted sounds back in once fewer than MaxAmount overlap, and pauses
 * or resumes sounds with the time scale. All volumes scale by the effects-volume preference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Rendania.Model.Sound;
using UniRx;
using UnityEngine;

namespace Rendania.Sound {
public class SoundsManager : MB, ISoundsManager {

    /// <summary>
    /// Seconds used both as the unmute fade duration and as the least clip time that must remain
    /// for a muted sound to be unmuted.
    /// </summary>
    private const float FadeTime = 0.5f;

    [SerializeField]
    private MusicManager musicManager;
    [SerializeField]
    private AudioSource buttonAudioSource;
    [SerializeField]
    private AudioSource effect3DPreset;

    // === Non-serialized fields
    private readonly Queue<AudioSource> effectsAudioSources
        = new Queue<AudioSource>();
    /// <summary>
    /// A source goes back into either pool only through Dispose, after its Disable task has
    /// switched it off.
    /// </summary>
    private readonly Queue<AudioSource> effects3DAudioSources
        = new Queue<AudioSource>();

    /// <summary>
    /// Cancelled in OnDisable and replaced in OnEnable. A cancelled Disable task stops at its await
    /// and never disables its source, so that source stays enabled and tracked.
    /// </summary>
    private CancellationTokenSource cancellationToken 
        = new CancellationTokenSource();
    
    /// <summary>
    /// Every complex sound is kept here until SlowUpdate sees its source disabled. These lists
    /// drive the overlap limits, volume changes and pausing. Emptied model lists stay in the
    /// dictionary.
    /// </summary>
    private readonly Dictionary<SoundModel, List<SoundState>> playedSounds
        = new Dictionary<SoundModel, List<SoundState>>();

    // === Properties
    public MusicManager MusicManager => musicManager;
    public SoundReferences SoundReferences => MB.Controller.Sounds;

    // === Life cycle
    public void Start() {
        PrepareForChangedVolume();
    }

    private void PrepareForChangedVolume() {
        // Reapplies volumes to tracked sounds whenever the effects-volume preference changes.
        MB.ClientPrefsService.EffectsVolume
            .Subscribe(AdjustVolume)
            .AddTo(this);
        // Housekeeping runs every 0.1 s rather than every frame.
        MB.RXService.Interval(0.1f, true)
            .Subscribe(SlowUpdate)
            .AddTo(this);
    }

    // === Sound adjustment
    public void AdjustVolume() {
        foreach (var soundVolumes in playedSounds) {
            foreach (var sound in soundVolumes.Value) {
                // The volume is recomputed from scratch as model volume × effects volume, for
                // example 0.8 × 0.5 = 0.4.
                sound.source.volume = soundVolumes.Key.GetVolume()
                                      * GetSFXInitialVolume();
            }
        }
    }

    // === Simple Sound API
    public void PlayButtonSound()
        => PlaySimpleEffect(buttonAudioSource, SoundReferences.ButtonClick);

    public void PlayFailedSound()
        => PlaySimpleEffect(buttonAudioSource, SoundReferences.FailedClick);

    public void PlayButtonMouseoverSound()
        => PlaySimpleEffect(buttonAudioSource, SoundReferences.ButtonMouseover);

    /// <summary>
    /// The clip is overwritten on the shared source, so a new button sound replaces one that is
    /// still playing.
    /// </summary>
    private void PlaySimpleEffect(AudioSource source, SoundModel model) {
        if (DebugModes.DeepLogs) {
            Log.Info($"[Sound] Play clip: {model.Clip}");
        }
        source.clip = model.Clip;
        source.volume = model.GetVolume() * GetSFXInitialVolume();
        source.pitch = model.GetPitch();
        source.Play();
    }

    // === Complex sound an controll api
    /// <summary>
    /// Plays sound that will be disabled automatically after the end playing
    /// </summary>
    public void PlaySoundEffect(SoundModel sound) {
        // A null model or a model without a clip is silently ignored.
        if (!IsValid(sound)) {
            return;
        }
        
        PlaySoundEffect(new SoundState(GetEffectAudioSource(), sound));
    }
    
    /// <summary>
    /// Plays sound that will be disabled after the given length of the
    /// sound has elapsed, or simply after the duration value
    /// </summary>
    public void PlayLoopedSoundEffect(SoundModel sound, float duration) {
        if (!IsValid(sound)) {
            return;
        }
        
        PlayLoopedSoundEffect(
            new SoundState(GetEffectAudioSource(), sound, isLooped: true),
            duration
        );
    }
    
    /// <summary>
    /// Plays one sound in a loop and waits for the given predicate to fire,
    /// after this it plays a last time the sound ending and than disables it
    /// </summary>
    public void PlayLoopedSoundEffect(
        SoundModel sound, Func<bool> predicate
    ) {
        if (!IsValid(sound)) {
            return;
        }
        
        PlayLoopedSoundEffect(
            new SoundState(GetEffectAudioSource(), sound, isLooped: true),
            predicate
        );
    }

    /// <summary>
    /// 3D sound will be played at the given position and disabled automatically
    /// after the end playing
    /// </summary>
    public void Play3DSoundEffect(SoundModel sound, Vector3 position) {
        if (!IsValid(sound)) {
            return;
        }
        
        PlaySoundEffect(
            new SoundState(
                Get3DEffectAudioSource(position),
                sound,
                position
            )
        );
    }
    
    /// <summary>
    /// 3D sound will be played at the given position and disabled after the
    /// given length of the sound has elapsed, or simply after sound playings
    /// </summary>
    public void Play3DLoopedSoundEffect(
        SoundModel sound, Vector3 position, float duration
    ) {
        if (!IsValid(sound)) {
            return;
        }
        
        PlayLoopedSoundEffect(
            new SoundState(
                Get3DEffectAudioSource(position),
                sound,
                position,
                isLooped: true
            ),
            duration
        );
    }
    
    /// <summary>
    /// Plays one 3D sound in a loop and waits for the given predicate to fire,
    /// after this it plays a last time the sound ending and than disables it
    /// </summary>
    public void Play3DLoopedSoundEffect(
        SoundModel sound, Vector3 position, Func<bool> predicate
    ) {
        if (!IsValid(sound)) {
            return;
        }

        PlayLoopedSoundEffect(
            new SoundState(
                Get3DEffectAudioSource(position),
                sound,
                position,
                isLooped: true
            ),
            predicate
        );
    }

    private void PlayLoopedSoundEffect(SoundState sound, float duration) {
        PlayComplexSound(sound);
        // The duration timer stops the loop, and Disable waits at least 0.1 s.
        Disable(sound.source, duration).Forget();
    }

    private void PlayLoopedSoundEffect(
        SoundState sound, Func<bool> predicate
    ) {
        PlayComplexSound(sound);
        Disable(sound.source, predicate).Forget();
    }
    
    private void PlaySoundEffect(SoundState sound) {
        PlayComplexSound(sound);
        // One-shot sounds are switched off after the clip's length in seconds.
        Disable(sound.source, sound.model.Clip.length).Forget();
    }

    private AudioSource Get3DEffectAudioSource(Vector3 position) {
        // A pooled source is re-enabled and reset to the plain effects volume; PlayComplexSound
        // then sets its real volume.
        var source = effects3DAudioSources.Count > 0
                         ? effects3DAudioSources.Dequeue()
                         : null;
        if (source != null) {
            source.transform.position = position;
            source.volume = GetSFXInitialVolume();
            source.enabled = true;
            return source;
        }
        
        // When the pool is empty, a new 3D source is created and then kept for reuse through
        // Dispose.
        source = CreateNew3DAudioSource();
        source.transform.position = position;
        return source;
    }

    private AudioSource GetEffectAudioSource() {
        var source = effectsAudioSources.Count > 0
                         ? effectsAudioSources.Dequeue()
                         : null;
        if (source != null) {
            source.volume = GetSFXInitialVolume();
            source.enabled = true;
            return source;
        }
        
        source = CreateNewAudioSource();
        return source;
    }

    private AudioSource CreateNew3DAudioSource() {
        // Each 3D source gets its own child object so it can be placed at the sound's position.
        // Its rolloff and spatial settings are copied from effect3DPreset.
        var game = new GameObject("3D Sound");
        game.transform.SetParent(transform);
        var source = game.AddComponent<AudioSource>();
        source.playOnAwake = false;
        source.SetCustomCurve(
            AudioSourceCurveType.CustomRolloff,
            effect3DPreset.GetCustomCurve(AudioSourceCurveType.CustomRolloff)
        );
        source.volume = GetSFXInitialVolume();
        source.rolloffMode = AudioRolloffMode.Custom;
        source.spatialBlend = effect3DPreset.spatialBlend;
        source.minDistance = effect3DPreset.minDistance;
        source.maxDistance = effect3DPreset.maxDistance;
        source.spread = effect3DPreset.spread;
        return source;
    }
    
    private AudioSource CreateNewAudioSource() {
        // 2D sources are extra components on the manager itself, because their position does not
        // matter.
        var newAudioSource = gameObject.AddComponent<AudioSource>();
        newAudioSource.playOnAwake = false;
        newAudioSource.volume = GetSFXInitialVolume();
        return newAudioSource;
    }
    
    private float GetSFXInitialVolume()
        => MB.ClientPrefsService.EffectsVolume.Value;

    private async UniTaskVoid Disable(AudioSource source, float length) {
        // UniTask.Delay's true argument ignores the time scale, so a paused game does not stretch
        // the timer. Lengths under 0.1 s are raised to 0.1 s.
        await UniTask.Yield(cancellationToken.Token);

        await UniTask.Delay(
            TimeSpan.FromSeconds(Mathf.Max(0.1f, length)),
            true,
            PlayerLoopTiming.Update,
            cancellationToken.Token
        );
        // Disabling the component stops playback and is the signal SlowUpdate uses to dispose and
        // pool the source.
        source.loop = false;
        source.enabled = false;
    }
    
    private async UniTaskVoid Disable(
        AudioSource source, Func<bool> predicate
    ) {
        // wait until predicate result is true
        await UniTask.WaitUntil(
            predicate,
            PlayerLoopTiming.Update,
            cancellationToken.Token
        );
        // Turning off looping lets the current pass finish instead of starting again.
        source.loop = false;
        // fade out until the sound has ended or is quiet enough
        await UniTask.WaitUntil(
            () => ToonDown(source),
            PlayerLoopTiming.Update,
            cancellationToken.Token
        );
        
        // The volume left lowered here is reset when the source is next taken from the pool.
        source.enabled = false;
    }

    /// <summary>
    /// Lowers the volume by 1 per second of unscaled time on each frame and finishes when the clip
    /// has stopped or the volume is 0.1 or less. Example: from 0.6 at 60 fps, this takes about 0.5
    /// s.
    /// </summary>
    private bool ToonDown(AudioSource source) {
        source.volume -= 1f * Time.unscaledDeltaTime;
        return !source.isPlaying || source.volume <= 0.1f;
    }

    private void OnEnable() {
        // A new source is made only after a cancellation, because a cancelled token cannot be
        // reused.
        if (cancellationToken.IsCancellationRequested) {
            cancellationToken = new CancellationTokenSource();
        }
    }

    private void OnDisable() {
        cancellationToken.Cancel();
    }

    private void PlayComplexSound(SoundState sound) {
        if (DebugModes.DeepLogs) {
            Log.Info($"[Sound] Play clip: {sound.model.Clip}");
        }
        sound.source.loop = sound.isLooped;
        sound.source.clip = sound.model.Clip;
        // Can be 0 when the overlap limit is reached; such sounds play silently and may be faded
        // in later.
        sound.source.volume = GetVolumeFor(sound);
        sound.source.pitch = sound.model.GetPitch();
        sound.source.Play();
        
        // The sound is registered only after its volume is chosen, so it does not count itself as
        // an overlap.
        AddPlayedSound(sound);
    }

    private void AddPlayedSound(SoundState sound) {
        if (!playedSounds.ContainsKey(sound.model)) {
            playedSounds.Add(sound.model, new List<SoundState>());
        }
        playedSounds[sound.model].Add(sound);
    }

    private float GetVolumeFor(SoundState sound) {
        // Example: with MaxAmount 3 and three sounds of this model already counted, a fourth
        // starts at volume 0 and is marked wasMuted.
        if (sound.model.ShouldReduceMaxSounds
            && CountOverlapingSounds(sound) >= sound.model.MaxAmount) {
            sound.wasMuted = true;
            return 0f;
        }
        
        return GetDefaultVolumeFor(sound);
    }

    private float GetDefaultVolumeFor(SoundState sound)
        => sound.model.GetVolume() * GetSFXInitialVolume();

    private int CountOverlapingSounds(SoundState sound) {
        if (!playedSounds.ContainsKey(sound.model)) {
            return 0;
        }
        
        // 3D sounds count only unmuted tracked sounds of the same model within 10 units. 2D sounds
        // count every tracked sound of the model, muted ones included.
        return sound.is3D
                   ? playedSounds[sound.model].Sum(s => 
                         !s.wasMuted
                         && Vector3.Distance(s.pos, sound.pos) <= 10
                             ? 1
                             : 0)
                   : playedSounds[sound.model].Count;
    }

    private void SlowUpdate() {
        foreach (var sounds in playedSounds.Values) {
            // iterate in reverse because collection can change
            for (var i = sounds.Count - 1; i >= 0; --i) {
                UpdateSound(sounds[i]);
            }
        }
    }

    private void UpdateSound(SoundState sound) {
        // Sources disabled by a Disable task leave tracking and return to their pool here.
        if (!sound.source.enabled) {
            Dispose(sound);
            return;
        }
        
        // An unmute ends this tick for the sound, so pause handling waits for the next one.
        if (ShouldBeUnmuted(sound)) {
            UnMute(sound);
            return;
        }
        
        if (ShouldBePaused(sound)) {
            Pause(sound);
        }
        if (ShouldBeUnpaused(sound)) {
            UnPause(sound);
        }
    }

    private bool ShouldBeUnmuted(SoundState sound) {
        if (!sound.wasMuted) {
            return false;
        }
        // A sound with less than FadeTime left stays muted, so the fade would not outrun the clip.
        // Example: a 2.0 s clip at time 1.7 has 0.3 s left, which is under 0.5.
        if (sound.model.Clip.length - sound.source.time < FadeTime) {
            return false;
        }
        return CountOverlapingSounds(sound) < sound.model.MaxAmount;
    }

    private void Dispose(SoundState sound) {
        // Removing during SlowUpdate's reverse loop is fine because only later-visited indices
        // shift.
        playedSounds[sound.model].Remove(sound);
        if (sound.is3D) {
            effects3DAudioSources.Enqueue(sound.source);
        } else {
            effectsAudioSources.Enqueue(sound.source);
        }
    }

    private void UnMute(SoundState sound) {
        sound.wasMuted = false;
        // DOTween raises the volume from 0 to the normal level over FadeTime seconds.
        sound.source.DOFade(GetDefaultVolumeFor(sound), FadeTime);
    }

    private bool ShouldBePaused(SoundState sound) {
        if (!sound.model.ShouldBePaused) {
            return false;
        }
        
        // Muted or stopped sounds are never paused, and a paused sound is not paused twice.
        if (sound.wasMuted || !sound.source.isPlaying) {
            return false;
        }
        
        if (sound.wasPaused) {
            return false;
        }
        
        // A sound pauses only when the time scale is exactly zero; any positive scale resumes it.
        return Time.timeScale == 0;
    }
    
    private bool ShouldBeUnpaused(SoundState sound) {
        if (!sound.model.ShouldBePaused) {
            return false;
        }
        
        if (sound.wasMuted) {
            return false;
        }
        
        if (!sound.wasPaused) {
            return false;
        }
        
        return Time.timeScale > 0;
    }

    private void Pause(SoundState sound) {
        sound.wasPaused = true;
        sound.source.Pause();
    }
    
    private void UnPause(SoundState sound) {
        sound.wasPaused = false;
        sound.source.Play();
    }

    /// <summary>
    /// A sound needs both a model and an assigned clip to play.
    /// </summary>
    private bool IsValid(SoundModel audioClip)
        => audioClip != null && audioClip.Clip != null;
}
}
