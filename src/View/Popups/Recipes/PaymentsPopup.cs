/*
 * Lists current payments in a popup that opens on a blackboard request and reports its closing
 * back through the blackboard. Refresh reuses slot components, one per payment, and shows a
 * placeholder text when there are none.
 */
using System.Collections.Generic;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.Popups.Recipes
{
  public class PaymentsPopup : Popup
  {
    [SerializeField] Button hideButton;
    [SerializeField] TMP_Text noPaymentsText;
    [SerializeField] List<PaymentSlot> slots;

    protected override void Start()
    {
      base.Start();
      StartButtons();
      PrepareToShow();
    }
    void StartButtons()
    {
      hideButton.AddCallback(Hide);
    }
    void PrepareToShow()
    {
      GameBlackboardService.PaymentsPopupRequested
        .Subscribe(Show)
        .AddTo(this);
      // Refreshes on payment changes only while the content is active.
      PaymentsService.OnPaymentsChanged.WhenActive(GetMainParent())
        .Subscribe(Refresh)
        .AddTo(this);
    }

    void Show(bool playShowAnim)
    {
      Refresh();
      AnimateShow(playShowAnim);
    }
    void Refresh()
    {
      SetUpSlots();
      SetUpNoPaymentsText();
    }
    void SetUpSlots()
    {
      var index = 0;
      foreach (var item in StateService.Effects.payments)
        this.GetOrCreate(slots, index++).SetUp(item, PaymentsService.GetModel(item));

      // With 3 payments and 5 slots, slots 0 to 2 are set up, index ends at 3, and slots 3 and 4
      // are hidden.
      this.HideRest(slots, index);
    }
    void SetUpNoPaymentsText()
      => noPaymentsText.SetActive(StateService.Effects.payments.Count == 0);
    
    /// <summary>
    /// Only the content is toggled, so this component's object stays active and keeps listening for
    /// show requests.
    /// </summary>
    protected override GameObject GetMainParent() => content.gameObject;

    public override void Hide()
    {
      DispatchHideEvent();
      base.Hide();
    }
    void DispatchHideEvent()
    {
      GameBlackboardService.PaymentsPopupClosed.OnNext(Unit.Default);
    }

    protected override void EditorSetUp()
    {
      base.EditorSetUp();

      this.EnsureComponent(hideButton, out hideButton, "Content/CloseButton");
      this.EnsureArray(slots, out slots);
    }
  }
}
