/*
 * Sets the label to the localized text chosen for the build's target platform, reapplying it each
 * time TextsService runs its loading callback. Any other platform uses the Steam text.
 */
using Rendania.Model;
using Rendania.Model.Configs;
using TMPro;
using UnityEngine;

namespace Rendania.View.UI.Platforms {
  public class PlatformText : MB {

    [SerializeField]
    TMP_Text text;

    [SerializeField]
    LocaText steam;

    [SerializeField]
    LocaText gog;

    [SerializeField]
    LocaText epic;

    [SerializeField]
    LocaText ms;

    void Start() {
      // The text is read inside the callback, so it reflects the loaded texts rather than what was
      // available at Start.
      TextsService.AddLoadingCallback(AdjustText);
    }

    void AdjustText() {
      text.text = GetTextFor(Controller.Build.platform);
    }

    string GetTextFor(BuildPlatform platform) {
      switch (platform) {
        case BuildPlatform.Steam:
          return steam.Text;
        case BuildPlatform.GOG:
          return gog.Text;
        case BuildPlatform.Epic:
          return epic.Text;
        case BuildPlatform.Microsoft:
          return ms.Text;
        default:
          return steam.Text;
      }
    }

    void Reset() {
      EnsureComponent(text, out text);
    }

    void EditorCheck(BuildPlatform platform) {
      text.text = GetTextFor(platform);
    }
  }
}
