/*
 * Opens the store page for the build's target platform when the button is clicked, choosing among
 * four inspector URLs. Any other platform uses the Steam URL.
 */
using Rendania.Model.Configs;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.UI.Platforms {
  public class PlatformLink : MB {


    [SerializeField] Button button;
    [TextArea(1, 10)]
    [SerializeField] string steamUrl;
    [TextArea(1, 10)]
    [SerializeField] string gogUrl;
    [TextArea(1, 10)]
    [SerializeField] string epicUrl;
    [TextArea(1, 10)]
    [SerializeField] string msUrl;

    void Start() {
      button.onClick.AddListener(OpenUrl);
    }

    void OpenUrl() {
      // The platform is read at click time, not cached at Start.
      Application.OpenURL(GetUrlFor(Controller.Build.platform));
    }

    string GetUrlFor(BuildPlatform platform) {
      switch (platform) {
        case BuildPlatform.Steam:
          return steamUrl;
        case BuildPlatform.GOG:
          return gogUrl;
        case BuildPlatform.Epic:
          return epicUrl;
        case BuildPlatform.Microsoft:
          return msUrl;

        default:
          return steamUrl;
      }
    }

    void Reset() {
      EnsureComponent(button, out button);
    }

    /// <summary>
    /// Editor helper that opens the URL for a chosen platform without changing the build setting.
    /// </summary>
    void EditorCheck(BuildPlatform platform) {
      Application.OpenURL(GetUrlFor(platform));
    }
  }
}
