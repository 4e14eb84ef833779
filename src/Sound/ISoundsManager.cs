using System;
using Rendania.Model.Sound;
using UnityEngine;

namespace Rendania.Sound {
/// <summary>
/// UI clicks, 2D and 3D effects, one-shot or looped, and the music.
/// </summary>
public interface ISoundsManager {
    MusicManager MusicManager { get; }
    void PlayButtonSound();
    void PlayFailedSound();
    void PlayButtonMouseoverSound();
    void PlaySoundEffect(SoundModel sound);
    void PlayLoopedSoundEffect(SoundModel sound, Func<bool> predicate);
    void Play3DSoundEffect(SoundModel sound, Vector3 position);
    void Play3DLoopedSoundEffect(SoundModel sound, Vector3 position, Func<bool> predicate);
}
}
