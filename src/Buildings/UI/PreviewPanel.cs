/*
 * Base for panels that slide in at the HUD's lower right. Only one panel is current at a time:
 * SetUp hides the previous panel through the shared static field, claims HUD space, publishes an
 * opened event with the concrete type and slides the panel in. Hide undoes each registration and
 * publishes a closed event. Showing a building category or a game result hides any open panel.
 */
using DG.Tweening;
using System.Runtime.CompilerServices;
using UniRx;
using UnityEngine;
using Rendania.View.UI;

namespace Rendania.Buildings.UI
{
	public abstract class PreviewPanel : GameMB, IBackable, IHUDView
	{
		[SerializeField] private RectTransform rect;
		[SerializeField] protected GameObject content;

		/// <summary>
		/// Static, so opening any subclass panel hides whichever one was open.
		/// </summary>
		protected static PreviewPanel currentPreview;

		private float hiddenPos;
		private float shownPos;


		protected virtual void Start()
		{
			SetUpInitialPosition();
			PrepareForEvents();
		}


		private void SetUpInitialPosition()
		{
			shownPos = rect.anchoredPosition.x;
			// The start of the slide is the shown x moved right by the width minus 100. For
			// example, shown 0 and width 400 give a start of 300.
			hiddenPos = rect.anchoredPosition.x + (rect.sizeDelta.x - 100);
		}


		private void PrepareForEvents()
		{
			GameBlackboardService.BuildingsCategoryShown.Subscribe(_ => TryToHide()).AddTo(this);
			ReputationService.OnGameResult.Subscribe(_ => TryToHide()).AddTo(this);
		}


		protected void SetUp()
		{
			SetAsCurrent();
			RequestSpace();
			FireShowEvents();
			Show();
		}


		private void SetAsCurrent()
		{
			currentPreview?.Hide();
			currentPreview = this;
		}


		private void RequestSpace()
		{
			HUDService.RequestSpace(HUDPart.LowerRight, this);
		}


		private void Show()
		{
			// Snaps to the hidden x first, so every show replays the 0.5 s slide after a 0.05 s
			// delay.
			rect.anchoredPosition = new Vector2(hiddenPos, rect.anchoredPosition.y);
			rect.DOAnchorPosX(shownPos, .5f, true).SetDelay(.05f).SetEase(Ease.OutQuad);
			BackableService.Register(this);
			content.SetActive(true);
		}


		private void TryToHide()
		{
			if (IsActive())
				Hide();
		}


		public virtual void Hide()
		{
			BackableService.Unregister(this);
			HUDService.ReleaseSpace(HUDPart.LowerRight, this);
			FireHideEvents();
			content.SetActive(false);
			currentPreview = null;
		}


		public void Back()
		{
			Hide();
		}


		protected bool IsActive()
		{
			return content.activeInHierarchy;
		}


		/// <summary>
		/// Clears the static reference so the next SetUp does not call Hide on a destroyed panel.
		/// </summary>
		private void OnDestroy()
		{
			if (currentPreview == this)
				currentPreview = null;
		}


		private void FireShowEvents()
		{
			GameBlackboardService.PreviewPanelOpened.OnNext(GetType());
		}


		private void FireHideEvents()
		{
			GameBlackboardService.PreviewPanelClosed.OnNext(GetType());
		}


		protected void EditorShow()
		{
			content.SetActive(true);
		}


		protected virtual void EditorSetUp()
		{
			EnsureComponent(rect, out rect);
			EnsureComponent(content, out content, "Content");
			content.SetActive(false);
		}
	}
}
