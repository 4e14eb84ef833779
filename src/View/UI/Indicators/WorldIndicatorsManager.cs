/*
 * Resizes the indicator area when the preview panel opens or closes and when the UI size setting
 * changes. On open, the width shrinks by previewPanelOffset and the area shifts left by half of
 * it. On close, it returns to the parent's full width at x 0.
 */
using UniRx;
using UnityEngine;

namespace Rendania.View.UI.Indicators {
  public class WorldIndicatorsManager : GameMB {
    [SerializeField] RectTransform rect;
    [SerializeField] float previewPanelOffset = 500;

    void Start() {
      PrepareForEvents();
    }

    void PrepareForEvents() {
      GameBlackboardService.PreviewPanelOpened
          .Subscribe(_ => OnBuildingPanelShown())
          .AddTo(this);
      GameBlackboardService.PreviewPanelClosed
          .Subscribe(_ => OnBuildingPanelClosed())
          .AddTo(this);
      ClientPrefsService.UISize
          .DelayFrame(1)
          .Subscribe((float _) => AdjustSize(_))
          .AddTo(this);
    }

    void OnBuildingPanelShown() {
      // With offset 500 and a parent 1920 wide, the width becomes 1420 and x becomes -250.
      RectTransform.SetWidth(GetDefaultWidht() - CalculateBuildingPanelOffset());
      RectTransform.SetAnchoredX(-(CalculateBuildingPanelOffset() / 2));
    }

    float CalculateBuildingPanelOffset() => previewPanelOffset;

    void OnBuildingPanelClosed() {
      RectTransform.SetWidth(GetDefaultWidht());
      RectTransform.SetAnchoredX(0);
    }

    float GetDefaultWidht() => transform.parent.GetRectTransform().rect.width;
    void AdjustSize(float uiSize) {
      var parent = transform.parent.GetRectTransform().rect;
      rect.sizeDelta = new Vector2(parent.width, parent.height);
    }
    void EditorSetUp() {
      EnsureComponent(rect, out rect);
    }
  }
}
