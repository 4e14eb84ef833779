/*
 * Displays one pending payment: the good owed, the penalty effect, the due season and year, a
 * countdown, type and source labels, and an auto-payment dropdown. SetUp fills the fixed parts and
 * runs both update routines at once, so nothing shows stale data. After that, the slow update
 * refreshes the countdown and the per-frame update enables the pay button only while main storage
 * holds the payment.
 */
using System;
using Rendania.Model.Effects.Payment;
using Rendania.Model.State;
using Rendania.Services;
using Rendania.View.HUD;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.Popups.Recipes
{
  public class PaymentSlot : GameMB
  {
    [SerializeField] GoodSlot payment;
    [SerializeField] EffectSlot penalty;
    [SerializeField] Image seasonIcon;
    [SerializeField] TMP_Text yearText;
    [SerializeField] TMP_Text timeText;
    [SerializeField] TMP_Text typeText;
    [SerializeField] TMP_Text sourceText;
    [SerializeField] AutoPaymentDropdown autoDropdown;
    [SerializeField] Button button;

    PaymentState state;
    PaymentEffectModel model;

    void Start()
    {
      StartButtons();
      SetUpUpdate(SelfUpdate);
      SetUpSlowUpdate(SlowUpdate, false);
    }
    void StartButtons()
    {
      button.AddCallback(OnButtonClicked);
    }

    /// <summary>
    /// The popup calls this again on each refresh, so one slot can be reused for different
    /// payments.
    /// </summary>
    public void SetUp(PaymentState state, PaymentEffectModel model)
    {
      this.state = state;
      this.model = model;

      SetUpPayment();
      SetUpPenalty();
      SetUpTime();
      SetUpLabels();
      SetUpDropdown();

      SlowUpdate();
      SelfUpdate();
      Activate();
    }
    void SetUpPayment()
      => payment.SetUp(state.payment);
    void SetUpPenalty()
      => penalty.SetUp(MB.Settings.GetEffect(state.penaltyModel));
    void SetUpTime()
    {
      seasonIcon.sprite = MB.Prefabs.GetIconFor(state.dueDate.season);
      yearText.text = state.dueDate.year.ToRoman(MB.TextsService.ShouldUseRoman());
    }
    void SetUpLabels()
    {
      typeText.SetText(model.typeLabel.displayName);
      sourceText.SetText(model.sourceLabel.displayName);
    }
    void SetUpDropdown()
      => autoDropdown.SetUp(state.autoPaymentType, OnTypeChanged);
    /// <summary>
    /// Writes the choice straight into the payment state object this slot holds.
    /// </summary>
    void OnTypeChanged(AutoPaymentType type)
      => state.autoPaymentType = type;

    /// <summary>
    /// Hands the state to the payments service; the button can only be clicked while the goods are
    /// available.
    /// </summary>
    void OnButtonClicked()
      => PaymentsService.Pay(state);
    void SlowUpdate()
    {
      UpdateTimeText();
    }
    void UpdateTimeText()
    {
      // Seconds left until the due date, formatted as minutes and seconds.
      timeText.text = MB.RichTextService.GetMinSecTimer(
        CalendarService.GetSecondsLeftTo(state.dueDate)
      );
    }


    void SelfUpdate()
    {
      UpdateButton();
    }
    void UpdateButton()
    {
      button.interactable = StorageService.Main.IsAvailable(state.payment);
    }

    void EditorSetUp()
    {
      this.EnsureComponent(payment, out payment, "Good");
      this.EnsureComponent(penalty, out penalty, "Penalty");
      this.EnsureComponent(seasonIcon, out seasonIcon, "Date/Season");
      this.EnsureComponent(yearText, out yearText, "Date/Year");
      this.EnsureComponent(timeText, out timeText, "Date/Timer");
      this.EnsureComponent(sourceText, out sourceText, "Source/Text");
      this.EnsureComponent(typeText, out typeText, "Type/Text");
      this.EnsureComponent(autoDropdown, out autoDropdown, "TypeDropdown");
      this.EnsureComponent(button, out button, "Button");
    }
  }
}
