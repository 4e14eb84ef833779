/*
 * Sets the volumes of four groups of AudioSources (music, ambient, effects and intro) to that
 * category's preference times the master volume. The values are applied through the client-prefs
 * loading callback registered in Start, and this code does not update them later.
 */
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Rendania.Sound {
public class TimelineSoundsManager : GameMB {
    [SerializeField]
    private AudioSource[] music;
    [SerializeField]
    private AudioSource[] ambient;
    [SerializeField]
    private AudioSource[] sounds;
    [SerializeField]
    private AudioSource[] intro;

    private void Start() {
        MB.ClientPrefsService.AddLoadingCallback(SetUp);
    }

    private void SetUp() {
        // ReSharper disable PossibleNullReferenceException
        foreach (var it in music) {
            // Example: music volume 0.8 with master volume 0.5 gives each music source 0.4.
            it.volume = MB.ClientPrefsService.MusicVolume.Value *
                        MB.ClientPrefsService.MasterVolume.Value;
        }

        foreach (var it in ambient) {
            it.volume = MB.ClientPrefsService.AmbientVolume.Value *
                        MB.ClientPrefsService.MasterVolume.Value;
        }

        foreach (var it in sounds) {
            it.volume = MB.ClientPrefsService.EffectsVolume.Value *
                        MB.ClientPrefsService.MasterVolume.Value;
        }

        foreach (var it in intro) {
            it.volume = MB.ClientPrefsService.IntroVolume.Value *
                        MB.ClientPrefsService.MasterVolume.Value;
        }
        // ReSharper enable PossibleNullReferenceException
    }
    
    #region Editor
    private void EditorSetUp() {
        EnsureArray(music, out music, "Music");
        EnsureArray(ambient, out ambient, "Ambient");
        EnsureArray(sounds, out sounds, "Sounds");
        EnsureArray(intro, out intro, "Intro");
    }
    #endregion
}
}
