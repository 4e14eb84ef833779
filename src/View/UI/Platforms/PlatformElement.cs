/*
 * Shows or hides its GameObject once at Start, using the inspector flag for the platform the build
 * targets.
 */
using Rendania.Model.Configs;
using UnityEngine;

namespace Rendania.View.UI.Platforms {
  public class PlatformElement : MB {

    [SerializeField] bool steam = true;
    [SerializeField] bool gog = true;
    [SerializeField] bool epic = true;
    [SerializeField] bool ms = true;

    void Start() {
      SetActive(ShouldBeActive());
    }

    bool ShouldBeActive() {
      switch (Controller.Build.platform) {
        case BuildPlatform.Steam:
          return steam;
        case BuildPlatform.GOG:
          return gog;
        case BuildPlatform.Epic:
          return epic;
        case BuildPlatform.Microsoft:
          return ms;
        // Platforms without their own case use the Steam flag.
        default:
          return steam;
      }
    }
  }
}
