/*
 * Shows and hides a UI panel by tweening a RectTransform's scale and anchored position with
 * DOTween, each part switched on by its own flag. Show starts both tweens from their hidden values
 * and activates the object straight away. Hide tweens from wherever the targets currently are, and
 * deactivates the object only when the position tween completes. The shared isShown flag stops a
 * late hide tween from deactivating a panel that was shown again in the meantime. The Force
 * methods snap the position without tweening.
 */
using DG.Tweening;
using UnityEngine;

namespace Rendania.View {
	public class AnimatedPanel : MB {

		[Header("Global")]
		[SerializeField] bool animateOnEnable;

		[Header("Scale Anim")]
		[SerializeField] bool animateScale;
		[SerializeField] RectTransform scaleTarget;
		
		[Header("Scale Scale")]
		[SerializeField] Ease scaleShowEase = Ease.OutBack;
		[SerializeField] float scaleShowSpeed = 2;
		[SerializeField] float scaleShowDelay;
		[SerializeField] float shownScale = 1;
		[SerializeField] float shownScaleFrom;

		[Header("Position Anim")]
		[SerializeField] bool animatePosition;
		[SerializeField] RectTransform positionTarget;

		[Header("Show Position")]
		[SerializeField] Ease positionShowEase  = Ease.OutQuart;
		[SerializeField] float positionShowSpeed = 2;
		[SerializeField] Vector2 shownAnchoredPos = Vector2.zero;
		[SerializeField] float showMoveDelay;
		[SerializeField] bool enableOnShow = true;

		[Header("Hide Position")]
		[SerializeField] Ease positionHideEase  = Ease.InQuart;
		[SerializeField] float positionHideSpeed = 2;
		[SerializeField] Vector2 hiddenAnchoredPos = Vector2.zero;
		[SerializeField] float hideMoveDelay;
		[SerializeField] bool disableOnHide = true;

		/// <summary>
		/// Written by Show, Hide and the Force methods, and read by Disable when a hide tween
		/// finishes.
		/// </summary>
		bool isShown;

		void OnEnable() {
			if (animateOnEnable) {
				Show();
			}
		}

		void OnDisable() {
			if (animateOnEnable) {
				Hide();
			}
		}

		public void Show() {
			isShown = true;

			AnimateScale(shownScaleFrom, shownScale);
			AnimatePosition(hiddenAnchoredPos, shownAnchoredPos, positionShowSpeed, showMoveDelay, positionShowEase);
			Enable();
		}

		public void Hide() {
			isShown = false;

			// Starting from the current position lets a hide that interrupts a show continue
			// without a jump. Disable runs only as the tween's completion callback, so with
			// animatePosition off the object is not deactivated here.
			AnimatePosition(positionTarget.anchoredPosition, hiddenAnchoredPos, positionHideSpeed, hideMoveDelay, positionHideEase, Disable);
			AnimateScale(scaleTarget.localScale.x, shownScaleFrom);
		}

		void AnimateScale(float fromScale, float toScale) {
			if (!animateScale) {
				return;
			}

			scaleTarget.localScale = new Vector3(fromScale, fromScale, fromScale);
			// The duration is the reciprocal of the speed, so speed 2 gives 0.5 seconds. Hiding
			// reuses the show speed, delay and ease.
			scaleTarget
				.DOScale(toScale, 1 / scaleShowSpeed)
				.SetDelay(scaleShowDelay)
				.SetEase(scaleShowEase);
		}

		void AnimatePosition(Vector2 fromAnchoredPos, Vector2 anchoredPos, float speed, float delay, Ease ease, System.Action callback = null) {
			if (!animatePosition) {
				return;
			}

			positionTarget.anchoredPosition = fromAnchoredPos;
			positionTarget
				.DOAnchorPos(anchoredPos, 1f / speed)
				.SetEase(ease)
				.SetDelay(delay)
				.OnComplete(() => {
					callback?.Invoke();
				});
		}

		void Enable() {
			if (enableOnShow) {
				this.SetActive(true);
			}
		}

		void Disable() {
			// If Show was called after the hide tween began, isShown is true again and the object
			// stays active.
			if (disableOnHide && !isShown) {
				this.SetActive(false);
			}
		}

		public void ForceShow() {
			isShown = true;
			positionTarget.anchoredPosition = shownAnchoredPos;
		}

		public void ForceHide() {
			isShown = false;
			positionTarget.anchoredPosition = hiddenAnchoredPos;
		}

		public void ForceShow(bool isShown) {
			this.isShown = isShown;
			positionTarget.anchoredPosition = isShown ? shownAnchoredPos : hiddenAnchoredPos;
		}

		void EditorShow() {
			if (Application.isPlaying) {
				Show();
				return;
			}

			positionTarget.anchoredPosition = shownAnchoredPos;
			scaleTarget.localScale = new Vector3(shownScale, shownScale, shownScale);
			Enable();
		}

		void EditorHide() {
			if (Application.isPlaying) {
				Hide();
				return;
			}

			positionTarget.anchoredPosition = hiddenAnchoredPos;
			scaleTarget.localScale = new Vector3(1, 1, 1);
			Disable();
		}

		void Reset() {
			this.EnsureComponent(out scaleTarget);
			this.EnsureComponent(out positionTarget);
		}

	}
}
