/*
 * Sets the rect's scale to the inverse of ClientPrefsService.UISize on enable and on every size
 * change.
 */
using UniRx;
using UnityEngine;

namespace Rendania.View.Popups.GameMenu
{
  /// <summary>
  /// Scales component to make it constant to UISize
  /// </summary>
  public class UIScaleConstantBlocker : MB
  {
    [SerializeField] RectTransform rect;
    [SerializeField] bool clamp;

    void Start()
    {
      ClientPrefsService.UISize
        .Subscribe(UpdateScale)
        .AddTo(this);
    }

    void OnEnable()
    {
      UpdateScale();
    }

    void UpdateScale()
    {
      rect.localScale = Vector3.one / GetUISize();
    }

    float GetUISize()
    {
      // With clamp, sizes above 1 count as 1, so only shrinking is countered: 0.8 gives scale
      // 1.25, while 1.5 gives scale 1.
      if (clamp)
        return Mathf.Clamp01(ClientPrefsService.UISize.Value);
      else
        return ClientPrefsService.UISize.Value;
    }

    void EditorSetUp()
    {
      this.EnsureComponent(rect, out rect);
    }
  }
}
