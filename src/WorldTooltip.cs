/*
 * A tooltip that follows a world-space Transform. Each LateUpdate projects the target through the
 * overlay camera into the main canvas, places the rect there with the pivot preset and offset, and
 * clamps it to the screen. Showing resolves settings and runs the same delayed scale-in as
 * Tooltip, but the delay always comes from the global default. Losing application focus hides the
 * tooltip.
 */
using DG.Tweening;
using UnityEngine;

namespace Rendania
{
	public abstract class WorldTooltip : GameMB, ITooltip
	{
		[SerializeField] private TooltipSettingsOverride settingsOverride;
		[SerializeField] private RectTransform rect;

		private Tweener showTween;
		private TooltipSettings settings;
		private Transform target;

		protected virtual void OnShow() { }

		protected void AnimateShow(Transform target, TooltipSettings settings = null)
		{
			this.target = target;
			this.settings = settings ?? GetOwnSettings();
			UpdatePositon();
			AnimateShow();
			SetActive(true);
		}

		private void AnimateShow()
		{
			if (settings.noAnimation)
			{
				OnShow();
				return;
			}

			transform.localScale = Vector3.zero;

			showTween?.Kill();
			showTween = transform.DOScale(1f, settings.showSpeed / 1f)
				.SetDelay(GetShowDelay())
				.OnStart(() => OnShow())
				.SetEase(settings.showEasing);
		}

		private void UpdatePositon()
		{
			SetUpPosition(ConvertToCanvas(target.position));
		}

		private void SetUpPosition(Vector3 target)
		{
			rect.SetPivot(settings.tooltipPivot);
			transform.position = target;
			// The offset is added after the position is set, so it applies in anchored canvas
			// units relative to the projected point.
			rect.anchoredPosition += settings.positionOffset;
			rect.ClampToScreen();
		}

		private void LateUpdate()
		{
			// A null or destroyed target stops tracking but leaves the tooltip visible at its last
			// position.
			if (target == null)
				return;

			UpdatePositon();
		}

		private void OnDisable()
		{
			SetActive(false);
		}

		private Vector3 ConvertToCanvas(Vector3 worldPos)
		{
			return MB.BlackboardService.OverlayCamera.Value.WorldToCanvasPos(MB.BlackboardService.MainCanvas.Value, worldPos);
		}

		protected virtual float GetShowDelay()
		{
			return MB.Settings.tooltipsConfig.defaultDelay;
		}

		private TooltipSettings GetOwnSettings()
		{
			if (settingsOverride)
			{
				return settingsOverride.settings;
			}

			return MB.Settings.tooltipsConfig.globalSettings;
		}

		public void Hide(Transform target) 
		{
			if (this.target != target)
				return;

			ForceHide();
		}

		public void ForceHide()
		{
			// No OnHide hook runs here. Killing the tween stops a pending delayed scale-in from
			// running OnShow after the tooltip is hidden.
			showTween?.Kill();
			showTween = null;
			SetActive(false);
		}

		private void OnApplicationFocus(bool focus)
		{
			if (!focus && !Destroyed)
			{
				ForceHide();
			}
		}

		#region Editor

		protected virtual void EditorSetUp()
		{
			this.EnsureComponent(rect, out rect);
			this.EnsureComponent(settingsOverride, out settingsOverride);
			SetActive(false);
		}

		protected virtual void EditorShow()
		{
			SetActive(true);
		}

		#endregion
	}
}
