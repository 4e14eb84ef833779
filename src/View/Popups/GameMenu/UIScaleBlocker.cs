/*
 * Counters ClientPrefsService.UISize changes made while enabled by dividing the rect's scale by
 * the ratio of new size to previous size. E.g. going from 1 to 1.25 divides by 1.25, giving 0.8;
 * going back to 1 divides by 0.8, giving 1 again.
 */
using UniRx;
using UnityEngine;

namespace Rendania.View.Popups.GameMenu
{
  public class UIScaleBlocker : MB
  {
    [SerializeField] RectTransform rect;

    float lastUiSize;

    void Start()
    {
      ClientPrefsService.UISize
        .Subscribe(CounterSizeChange)
        .AddTo(this);
    }

    void OnEnable()
    {
      rect.localScale = Vector3.one;
      lastUiSize = ClientPrefsService.UISize.Value;
      CounterSizeChange(ClientPrefsService.UISize.Value);
    }

    void CounterSizeChange(float newSize)
    {
      rect.localScale /= newSize / GetLastUiSize();
      lastUiSize = newSize;
    }

    /// <summary>
    /// The floor keeps a zero size from causing a division by zero.
    /// </summary>
    float GetLastUiSize() => Mathf.Max(0.0001f, lastUiSize);

    void EditorSetUp()
    {
      this.EnsureComponent(rect, out rect);
    }
  }
}
