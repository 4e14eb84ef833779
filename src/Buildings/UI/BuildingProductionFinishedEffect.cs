/*
 * Plays the "xN" popup that appears when a production finishes, and plays a sound with it. The
 * instance comes from a pool, so Show restores the pose, the counter position, its scale and its
 * alpha before each use. It then starts separately delayed tweens for X, Y, scale and fade, and
 * hands itself back to the pool after lifespan seconds.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Rendania.Model.Sound;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI
{
	public class BuildingProductionFinishedEffect : GameMB
	{
		[SerializeField] private TMP_Text counter;

		[Header("Text Anim - Pos X")]
		public float targetPosX;
		public float posXDuration;
		public float posXDelay;
		public AnimationCurve posXEase;
		
		[Header("Text Anim - Pos Y")]
		public float targetPosY;
		public float posYDuration;
		public float posYDelay;
		public AnimationCurve posYEase;
		
		[Header("Text Anim - Scale")]
		public float targetScale;
		public float scaleDelay;
		public float scaleDuration;
		public AnimationCurve scaleEase;
		
		[Header("Text Anim - Fade out")]
		public float fadeOutDelay;
		public float fadeOutDuration;
		public Ease fadeOutEase;

		[SerializeField] float lifespan = 2f;

		private Vector2 initialTextPos;

		private void Awake()
		{
			// The counter's starting position is cached once so that every reuse restarts from the
			// same spot, whatever the last animation moved.
			initialTextPos = counter.GetRectTransform().anchoredPosition;
		}
		
		public void Show(int multiplier, SoundModel sound, BuildingProductionFinishedEffect sourcePrefab)
		{
			SetUpPose();
			AnimateCounter(multiplier);
			PlaySound(sound);
			ReturnToPool(sourcePrefab).Forget();
		}

		private void SetUpPose()
		{
			// Resets the pose so the effect sits centred on the parent it was pooled under.
			transform.localPosition = Vector3.zero;
			transform.localScale = Vector3.one;
		}

		private void AnimateCounter(int multiplier)
		{
			counter.rectTransform.anchoredPosition = initialTextPos;
			// The counter starts at zero scale and grows in through the scale tween.
			counter.rectTransform.localScale = Vector3.zero;
			counter.alpha = 1f;
			counter.text = $"x{multiplier}";
			// The X, Y, scale and fade tweens run at the same time, and each one's own delay sets
			// when it starts.
			counter.GetRectTransform()
				.DOAnchorPosX(targetPosX, posXDuration)
				.SetDelay(posXDelay)
				.SetEase(posXEase);
			counter.GetRectTransform()
				.DOAnchorPosY(targetPosY, posYDuration)
				.SetDelay(posYDelay)
				.SetEase(posYEase);
			counter.rectTransform.DOScale(targetScale, scaleDuration)
				.SetDelay(scaleDelay)
				.SetEase(scaleEase);
			counter.DOFade(0, fadeOutDuration)
				.SetEase(fadeOutEase)
				.SetDelay(fadeOutDelay);
		}

		private void PlaySound(SoundModel sound) => MB.SoundsManager.PlaySoundEffect(sound);
		
		private async UniTaskVoid ReturnToPool(BuildingProductionFinishedEffect sourcePrefab)
		{
			// The destroy token cancels the wait if the object is destroyed first, so a destroyed
			// instance is not returned.
			await Tasks.DelaySec(lifespan, GetDestroyToken());
			// The instance goes back under the prefab it was taken with, which Show passes
			// through.
			PoolService.Return(sourcePrefab, this);
		}

		/// ----

		private void EditorSetUp()
		{
			this.EnsureComponent(ref counter, "Counter");
		}
	}
}
