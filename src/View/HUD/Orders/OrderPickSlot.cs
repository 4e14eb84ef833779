/*
 * Displays one order option in the order pick choice. SetUp stores the pick state, its index and a
 * callback, then resolves the order model from settings. From that model it fills in the name,
 * rewards, objectives, timer, sound and backgrounds, and finally plays the show animation
 * staggered by index. The pick button is subscribed once in Start and hands the stored pick back
 * through the callback. Failed state and button availability come from the pick's failed flag and
 * OrdersService.CanPickOption for this slot's index.
 */
using System;
using System.Collections.Generic;
using Rendania.Model;
using Rendania.Model.Orders;
using Rendania.Model.Sound;
using Rendania.View.Popups;
using Rendania.View.Utils;
using Rendania.WorldMap;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD.Orders {
public class OrderPickSlot : GameMB {
	[SerializeField] TMP_Text nameText;
	[SerializeField] TMP_Text timeLeftText;
	[SerializeField] TMP_Text buttonText;

	[SerializeField] GameObject timedBG;
	[SerializeField] GameObject regularBG;
	[SerializeField] Button pickButton;
	[SerializeField] EffectSlot reputationReward;
	[SerializeField] SlotAnimation slotAnim;
	[SerializeField] GameObject activeContent;
	[SerializeField] GameObject failedContent;
	[SerializeField] GameObject etherealMarker;
	[SerializeField] List<EffectSlot> rewards;
	[SerializeField] List<ObjectiveSlot> objectives;

	[Header("Manual Refs"), SerializeField] SoundRef defaultSound;
	[SerializeField] SoundRef timedSound;

	OrderPickState pick;
	OrderModel     model;
	int            index;
	Action<OrderPickState> pickCallback;

	void Start() {
		pickButton.OnClickAsObservable().Subscribe(_ => Pick()).AddTo(this);
	}

	/// <summary>
	/// The order of steps matters: SetUpModel must run before every step that reads model, and
	/// Animate runs last, after the content is filled in.
	/// </summary>
	public void SetUp(OrderPickState pick, int index, Action<OrderPickState> pickCallback) {
		this.pick = pick;
		this.index = index;
		this.pickCallback = pickCallback;

		SetAsSeen();
		SetUpModel();
		SetUpTexts();
		SetUpRewards();
		SetUpObjectives();
		SetUpContent();
		SetUpTime();
		SetUpSound();
		SetUpBGs();
		Update();
		Animate(index);
	}

	/// <summary>
	/// Only the first SetUp records a time: with firstSeenTime 0 and GameTime 120 it becomes 120,
	/// and a later SetUp at GameTime 300 leaves it at 120.
	/// </summary>
	void SetAsSeen() {
		if ( pick.firstSeenTime <= 0 ) {
			pick.firstSeenTime = GameTime;
		}
	}

	void SetUpModel() => model = Settings.GetOrder(pick.model);

	void Animate(int index) => slotAnim.AnimateShow(index);

	void SetUpTexts() {
		nameText.text = model.displayName.Text;
	}

	void SetUpRewards() {
		SetUpEffects(rewards, model.GetRewards(pick.setIndex), false);
		reputationReward.SetUp(model.reputationReward);
	}

	/// <summary>
	/// i ends equal to the number of logics for this set index and is passed to HideRest as the
	/// count of slots in use.
	/// </summary>
	void SetUpObjectives() {
		var i = 0;
		foreach ( var logic in model.GetLogics(pick.setIndex) ) {
			GetOrCreate(objectives, i++).SetUp(logic);
		}

		HideRest(objectives, i);
	}

	void SetUpContent() {
		var failed = IsFailed();

		activeContent.SetActive(!failed);
		failedContent.SetActive(failed);

		// The button is enabled only when the option hasn't failed and the service allows picking
		// at this slot's index.
		pickButton.interactable = !failed && OrdersService.CanPickOption(index);
	}

	/// <summary>
	/// Timed and regular backgrounds are mutually exclusive; the ethereal marker follows the timed
	/// one.
	/// </summary>
	void SetUpBGs() {
		regularBG.SetActive(!model.canBeFailed);
		timedBG.SetActive(model.canBeFailed);
		etherealMarker.SetActive(model.canBeFailed);
	}

	void SetUpTime() {
		timeLeftText.text = RichTextService.GetMinSecTimer(model.timeToFail);
		timeLeftText.SetActive(model.canBeFailed);
	}

	void SetUpSound() {
		slotAnim.SetSound(model.canBeFailed ? timedSound : defaultSound);
	}

	/// <summary>
	/// Runs directly from SetUp, and each run re-reads the failed flag and CanPickOption, so later
	/// changes to either are reflected.
	/// </summary>
	void Update() {
		SetUpContent();
		UpdateDeliverText();
	}

	/// <summary>
	/// Calls the pickCallback stored by the most recent SetUp.
	/// </summary>
	void Pick() => pickCallback(pick);

	/// <summary>
	/// An order that can't fail never shows as failed, even if pick.failed is set.
	/// </summary>
	bool IsFailed() => model.canBeFailed && pick.failed;

	void UpdateDeliverText() {
		buttonText.text = GetText("GameUI_Orders_PickButton");
	}

	void EditorSetUp() {
		EnsureComponent(activeContent, out activeContent, "ActiveContent");
		EnsureComponent(failedContent, out failedContent, "FailedContent");
		EnsureComponent(timedBG, out timedBG, "TimedBG");
		EnsureComponent(regularBG, out regularBG, "RegularBG");

		EnsureComponent(timeLeftText, out timeLeftText, "ActiveContent/TimeLeft/Text");
		EnsureComponent(nameText, out nameText, "ActiveContent/Name");

		EnsureComponent(pickButton, out pickButton, "ActiveContent/PickButton");
		EnsureComponent(reputationReward, out reputationReward, "ActiveContent/RewardSlot");
		EnsureComponent(buttonText, out buttonText, "ActiveContent/PickButton/Text");
		EnsureComponent(etherealMarker, out etherealMarker, "ActiveContent/EtherealMarker");

		EnsureArray(rewards, out rewards, "ActiveContent/Rewards");
		EnsureArray(objectives, out objectives, "ActiveContent/Objectives");

		SetActive(false);
	}
}
}
