/*
 * Sets the image's sprite once at Start to the sprite assigned for the build's target platform. A
 * platform without its own case gets the Steam sprite.
 */
using Rendania.Model.Configs;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.UI.Platforms {
  public class PlatformImage : MB {

    [SerializeField]
    Image image;

    [SerializeField]
    Sprite steamSprite;

    [SerializeField]
    Sprite gogSprite;

    [SerializeField]
    Sprite epicSprite;

    [SerializeField]
    Sprite msSprite;

    void Start() {
      image.sprite = GetSpriteFor(Controller.Build.platform);
    }

    Sprite GetSpriteFor(BuildPlatform platform) {
      switch (platform) {
        case BuildPlatform.Steam:
          return steamSprite;
        case BuildPlatform.GOG:
          return gogSprite;
        case BuildPlatform.Epic:
          return epicSprite;
        case BuildPlatform.Microsoft:
          return msSprite;
        default:
          return steamSprite;
      }
    }

    /// <summary>
    /// Reset is Unity's editor callback when the component is added or reset, so the image
    /// reference is filled there rather than at runtime.
    /// </summary>
    void Reset() {
      EnsureComponent(image, out image);
    }
  }
}
