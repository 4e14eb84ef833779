/*
 * Shows one seal part's order as a card with a name, an icon with a description tooltip, objective
 * rows, a deliver button and a tracking toggle. Start wires the button and the tooltip once. The
 * owning panel then calls SetUp with the part model, its order state, the card's index and a
 * completion callback. SetUp fills every element, hides the particle, then pops the card in with a
 * scale tween and a later particle burst, both staggered by index. The deliver button's
 * interactability is recomputed every frame from OrdersService.CanComplete, and a click reports
 * the card's index back to the owner.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Rendania.Model;
using Rendania.Model.Orders;
using Rendania.Services;
using Rendania.Services.UI;
using Rendania.View;
using Rendania.View.HUD;
using Rendania.View.HUD.Orders;
using Rendania.View.UI;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI.Seals
{
	public class PartSlot : GameMB
	{
		[SerializeField]
		private Image icon;

		[SerializeField]
		private TMP_Text nameText;

		[SerializeField]
		private TMP_Text completeButtonText;

		[SerializeField]
		private ButtonAdv completeButton;

		[SerializeField]
		private SimpleTooltipRemoteTrigger iconTrigger;

		[SerializeField]
		private ParticleSystem particle;

		[SerializeField]
		private Rendania.View.GridLayout layout;

		[SerializeField]
		private ToggleButton trackToggle;

		[Header("Anim")]
		[SerializeField]
		private float initialDelay = 0.3f;

		[SerializeField]
		private float delay = 0.3f;

		[SerializeField]
		private float effectDelay = 0.1f;

		[SerializeField]
		private float showSpeed = 1f;

		[SerializeField]
		private Ease easing = Ease.OutBack;

		[SerializeField]
		private List<ObjectiveSlot> objectivesSlots;

		/// <summary>
		/// Set by SetUp; stays null until then, which is what Update checks before touching the
		/// order.
		/// </summary>
		private SealPartModel model;

		private OrderState order;

		/// <summary>
		/// Position of this card among its siblings. It is returned through completeCallback and
		/// used to stagger the show animation.
		/// </summary>
		private int index;

		private Action<int> completeCallback;

		private void Start()
		{
			StartTriggers();
			StartButtons();
		}

		private void StartTriggers()
		{
			iconTrigger.SetUp(GetIconTooltipDesc);
		}

		private void StartButtons()
		{
			// Subscribed once and tied to this object's lifetime. Complete reads the fields stored
			// by the latest SetUp, so a reused card reports its current index.
			completeButton.OnClick.Subscribe(Complete).AddTo(this);
		}

		public void SetUp(SealPartModel model, OrderState order, int index, Action<int> completeCallback)
		{
			this.order = order;
			this.model = model;
			this.index = index;
			this.completeCallback = completeCallback;
			SetUpName();
			SetUpIcon();
			SetUpButton();
			SetUpObjectives();
			SetUpTrackToggle();
			// Called directly so the button state is correct on the first frame, without waiting
			// for Unity's next Update.
			Update();
			// The particle stays hidden until ShowEffectAsync's delay elapses.
			HideEffect();
			Animate(index);
		}

		private void SetUpName()
		{
			nameText.text = model.displayName.Text;
		}

		private void SetUpIcon()
		{
			icon.sprite = model.icon;
		}

		private void SetUpObjectives()
		{
			int slotIndex = 0;
			// Each logic is paired with the objective at the same position, so order.objectives
			// needs at least as many entries as GetLogics returns.
			foreach (OrderLogic logic in GetOrderModel().GetLogics(order))
			{
				GetOrCreate(objectivesSlots, slotIndex).SetUp(logic, order.objectives[slotIndex++]);
			}
			HideRest(objectivesSlots, slotIndex);
			// Rebuilds using only the slotIndex slots filled above.
			layout.Rebuild(objectivesSlots, slotIndex);
		}

		private void SetUpButton()
		{
			completeButtonText.text = GetButtonText();
		}

		private string GetButtonText()
		{
			// The order model can override the default localized deliver label.
			if (!GetOrderModel().hasCustomDeliverText)
			{
				return GetText("GameUI_Orders_Deliver");
			}
			return GetOrderModel().customDeliverText.Text;
		}

		private void Update()
		{
			// Unity calls this every frame. The guard skips frames before the first SetUp has
			// assigned a model.
			if (!(model == null))
			{
				UpdateButton();
			}
		}

		private void UpdateButton()
		{
			completeButton.CanInteract = OrdersService.CanComplete(order, GetOrderModel());
		}

		private void Complete()
		{
			// Reports first and plays the sound afterwards. The owner decides what completing the
			// part means.
			completeCallback(index);
			PlayCompleteSound();
		}

		private void PlayCompleteSound()
		{
			MB.SoundsManager.PlaySoundEffect(MB.Sounds.SealOrderDeliver);
		}

		private OrderModel GetOrderModel()
		{
			return model.order;
		}

		private string GetIconTooltipDesc()
		{
			return model.description.Text;
		}

		private void Animate(int index)
		{
			base.transform.localScale = Vector3.zero;
			// The tween runs from zero scale to full size over 1/showSpeed seconds, so showSpeed
			// must be non-zero. With the defaults, the card at index 2 waits 0.3 + 2 × 0.3 = 0.9 s
			// and then grows for 1 s.
			base.transform.DOScale(1f, 1f / showSpeed).SetDelay(initialDelay + index * delay).SetEase(easing);
			ShowEffectAsync(index).Forget();
		}

		private async Cysharp.Threading.Tasks.UniTaskVoid ShowEffectAsync(int index)
		{
			// Fires effectDelay after the card's tween starts, for example at 0.9 + 0.1 = 1.0 s
			// for index 2. The destroy token stops the burst if the card is destroyed first. The
			// time-scale flag follows DOTween's default so the burst stays in step with the tween.
			await Tasks.DelaySec(initialDelay + index * delay + effectDelay, GetDestroyToken(), DOTween.defaultTimeScaleIndependent);
			ShowEffect();
		}

		private void ShowEffect()
		{
			particle.SetActive(active: true);
			// Clearing before playing drops any particles left over from an earlier setup.
			particle.Clear(withChildren: true);
			particle.Play(withChildren: true);
			MB.SoundsManager.PlaySoundEffect(MB.Sounds.SealPanelButtonShow);
		}

		private void HideEffect()
		{
			particle.SetActive(active: false);
		}

		private void SetUpTrackToggle()
		{
			trackToggle.SetUp(order.tracked, OnTrackToggleClicked);
		}

		private void OnTrackToggleClicked(bool value)
		{
			// The order state is changed in place, then the change is published so other views can
			// react to the new tracking flag.
			order.tracked = value;
			GameBlackboardService.OnExternalOrderTrackingChanged.OnNext(order);
		}

		private void EditorSetUp()
		{
			EnsureComponent(completeButton, out completeButton, "Content/Button");
			EnsureComponent(completeButtonText, out completeButtonText, "Content/ButtonText");
			EnsureComponent(particle, out particle, "Particle");
			EnsureComponent(nameText, out nameText, "BG2/Header");
			EnsureComponent(icon, out icon, "IconParent/Icon");
			EnsureComponent(iconTrigger, out iconTrigger, "IconParent");
			EnsureComponent(layout, out layout, "Logics");
			EnsureComponent(trackToggle, out trackToggle, "TrackToggle");
			EnsureArray(objectivesSlots, out objectivesSlots);
		}
	}
}
