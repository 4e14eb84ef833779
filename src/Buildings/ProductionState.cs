using Rendania.Model;
using Newtonsoft.Json;
using UnityEngine;

namespace Rendania.Buildings {
/// <summary>
/// Saved progress of one production cycle, stored as a fraction from 0 to 1.
/// </summary>
public class ProductionState {
    public int               worker;
    public string            recipe;
    public int               multiplier;
    public float             startTime;
    public float             rawDuration;
    public float             progress;
    // Used to discern for how much time process hasn't been updated. Due to building being disabled.
    public float             lastUpdate;

    /// <summary>
    /// A start time of 0 means not started, so a cycle starting at exactly time 0 reads as
    /// unstarted.
    /// </summary>
    public bool WasStarted  => startTime > 0;
    public bool IsFinished  => progress >= 1f;

    public void SetAsStarted(float startTime, float rawDuration) {
      this.startTime   = startTime;
      this.rawDuration = rawDuration;
      lastUpdate       = startTime;
    }

    public void Update(float time, float ratio) {
      // rawDuration must be non-zero, or the rate becomes infinite.
      var rate                 = 1f / rawDuration;
      var delta                = time - lastUpdate; // because building may not be updated in some time due to pausong/Game Speed being 0x
      // E.g. duration 10, delta 2, ratio 1.5 adds 0.3; the clamp keeps progress at most 1.
      progress   = Mathf.Clamp01(progress + delta * rate * ratio);
      lastUpdate = time;
    }

    public bool IsProductionFinished() {
      return IsFinished;
    }
}
}
