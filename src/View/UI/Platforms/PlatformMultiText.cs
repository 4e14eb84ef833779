/*
 * Builds the label from a list of localized texts for the build's target platform, joined by
 * separator. The text is applied whenever TextsService runs its loading callback. Platforms
 * without their own list use the Steam list.
 */
using System.Linq;
using System.Text;
using Rendania.Model;
using Rendania.Model.Configs;
using TMPro;
using UnityEngine;

namespace Rendania.View.UI.Platforms {
  public class PlatformMultiText : MB {

    [SerializeField]
    TMP_Text text;

    [SerializeField]
    string separator;

    [SerializeField]
    LocaText[] steam;

    [SerializeField]
    LocaText[] gog;

    [SerializeField]
    LocaText[] epic;

    [SerializeField]
    LocaText[] ms;

    void Start() {
      TextsService.AddLoadingCallback(AdjustText);
    }

    void AdjustText() {
      text.text = GetTextFor(Build.platform);
    }

    string GetTextFor(BuildPlatform platform) {
      var builder = new StringBuilder();
      LocaText[] texts = GetTextsFor(platform);
      foreach (var locaText in texts) {
        builder.Append(locaText.Text);
        // The separator goes only between items: texts A, B, C with separator ", " give "A, B, C".
        // An empty list gives an empty string, and Last is never reached.
        if (!ReferenceEquals(locaText, texts.Last()))
          builder.Append(separator);
      }
      return builder.ToString();
    }

    LocaText[] GetTextsFor(BuildPlatform platform) {
      switch (platform) {
        case BuildPlatform.Steam:
          return steam;
        case BuildPlatform.GOG:
          return gog;
        case BuildPlatform.Epic:
          return epic;
        case BuildPlatform.Microsoft:
          return ms;
        default:
          return steam;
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
