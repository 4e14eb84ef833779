/*
 * Base for screen-space tooltips tied to a RectTransform target. AnimateShow stores the target and
 * the settings: the ones passed in, else this object's override, else the global config. It then
 * positions the rect, starts a delayed DOTween scale-up from zero and activates the object. While
 * a target is set, LateUpdate repositions the tooltip every frame; with autoHide on, it also hides
 * the tooltip once the target is gone or inactive. Placement either aligns a pivot to the target
 * and clamps to the screen, or, with forceAwayFromEdge, anchors the tooltip on the side away from
 * the pointer.
 */
using DG.Tweening;
using UnityEngine;

namespace Rendania
{
	public abstract class Tooltip : GameMB, ITooltip
	{
		[SerializeField] private TooltipSettingsOverride settingsOverride;
		[SerializeField] private RectTransform rect;
		[SerializeField] private bool autoHide;

		private Tweener showTween;
		private TooltipSettings settings;

		/// <summary>
		/// Corner buffer reused on every SetUpPosition call.
		/// </summary>
		private Vector3[] cornersCache = new Vector3[4];

		protected RectTransform target;

		protected virtual void OnShow() { }
		protected virtual void OnHide() { }

		protected void AnimateShow(RectTransform target, TooltipSettings settings = null)
		{
			this.target = target;
			this.settings = settings ?? GetOwnSettings();
			SetUpPosition();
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

			// Starting at zero scale keeps the tooltip unseen through the delay; OnShow runs when
			// the tween starts, not when it is created.
			transform.localScale = Vector3.zero;

			// Killing the previous tween keeps a re-show during the animation from stacking two
			// scale tweens on the transform.
			showTween?.Kill();
			showTween = transform.DOScale(1f, settings.showSpeed / 1f)
				.SetDelay(GetShowDelay())
				.OnStart(() => OnShow())
				.SetEase(settings.showEasing);
		}

		protected void SetUpPosition()
		{
			if (settings.forceAwayFromEdge)
			{
				SetForcedPosition(target);
				return;
			}

			rect.SetPivot(settings.tooltipPivot);
			rect.AllignTo(target, settings.targetAllign, settings.positionOffset, cornersCache);
			rect.ClampToScreen();
		}

		private void OnDisable()
		{
			ForceHide();
		}

		protected void LateUpdate()
		{
			if (target != null)
			{
				SetUpPosition();
			}

			CheckForAutohide();
		}

		public void Hide(RectTransform target)
		{
			// Only the target that showed the tooltip can hide it; a call for any other target is
			// ignored.
			if (this.target != target)
				return;

			ForceHide();
		}

		public void ForceHide()
		{
			OnHide();
			SetActive(false);
		}

		private void CheckForAutohide()
		{
			if (!autoHide)
				return;

			if (target != null && target.gameObject.activeInHierarchy)
				return;

			ForceHide();
		}

		protected virtual float GetShowDelay()
		{
			if (settings.overrideDelay)
				return settings.showDelay;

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

		private void SetForcedPosition(RectTransform target)
		{
			SetUnclippedPosition(GetNormalizedMousePos(), target.position);
		}

		private void SetUnclippedPosition(Vector2Int normalizedMousePos, Vector3 target)
		{
			transform.position = target;

			// With the pointer in the top-right quadrant, the value is (1,1): anchors go to (0,0),
			// the pivot to (1,1) and the offset is subtracted, so the top-right corner sits at the
			// target and the box extends left and down.
			rect.anchorMin = new Vector2(1 - normalizedMousePos.x, 1 - normalizedMousePos.y);
			rect.anchorMax = rect.anchorMin;
			rect.pivot = normalizedMousePos;
			// Position is set again after the anchors and pivot change, keeping the current z.
			transform.position = new Vector3(target.x, target.y, transform.position.z);
			rect.anchoredPosition += new Vector2(normalizedMousePos.x == 0 ? settings.positionOffset.x : -settings.positionOffset.x, normalizedMousePos.y == 0 ? settings.positionOffset.y : -settings.positionOffset.y);
		}

		private Vector2Int GetNormalizedMousePos()
		{
			// Integer halves: on a screen 1920 pixels wide, pointer x 961 gives 1 and x 960 gives
			// 0.
			return new Vector2Int(MB.InputService.PointerScreenPosition.Value.x > Screen.width / 2 ? 1 : 0,
				MB.InputService.PointerScreenPosition.Value.y > Screen.height / 2 ? 1 : 0);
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
