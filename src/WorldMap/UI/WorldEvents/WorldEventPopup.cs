/*
 * Opens a popup for a world event whenever the world blackboard raises a popup request while this
 * object is active. It fills the icon, the name, the description and one decision button per
 * option of the event's model. A button click runs that decision asynchronously against the
 * event's state, and the popup closes only when the model reports success; the hide button closes
 * it directly. Show must run before any button callback, since Model reads the stored event.
 */
using Rendania.Model.Meta;
using Rendania.Model.Optimization;
using Rendania.Services;
using Rendania.Services.World;
using Rendania.Tutorial.Model;
using Rendania.Tutorial.View;
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using Rendania.WorldMap.Controllers;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI.WorldEvents
{
  public class WorldEventPopup : Rendania.View.Popups.Popup, IWorldObject, IObject
  {
    [SerializeField] private Image icon;
    [SerializeField] private Button hideButton;
    [SerializeField] private TMP_Text nameText;
    [SerializeField] private TMP_Text description;
    [SerializeField] private List<WorldEventDecisionButton> buttons;

    private Controllers.WorldEvent worldEvent;
    /// <summary>
    /// Depends on Show having stored worldEvent first.
    /// </summary>
    private Rendania.Model.WorldEventModel Model => worldEvent.model;

    protected override void Start()
    {
      base.Start();
      StartButtons();
      PrepareForEvents();
    }

    private void StartButtons() => hideButton.AddCallback(Hide);

    private void PrepareForEvents()
    {
      this.GetWorldBlackboardService().WorldEventPopupRequested
        .WhenActive(this)
        .Subscribe(Show)
        .AddTo(this);
    }

    public void Show(Controllers.WorldEvent model)
    {
      worldEvent = model;
      SetUpIcon();
      SetUpTexts();
      SetUpButtons();

      AnimateShow();
    }

    private void SetUpIcon() => icon.sprite = Model.icon;

    private void SetUpTexts()
    {
      nameText.SetText(Model.displayName);
      description.SetText(Model.description);
    }

    private void SetUpButtons()
    {
      int index = 0;

      // Only the number of options matters here, and each button gets its position. For example,
      // three options set up buttons 0, 1 and 2 because the increment is postfix; index then ends
      // at 3, so HideRest hides buttons from 3 on.
      foreach (var _ in Model.options)
        this.GetOrCreate(buttons, index).SetUp(Model, index++, OnButtonClicked);

      this.HideRest(buttons, index);
    }

    private void OnButtonClicked(int index) => ExecuteDecisionAsync(index).Forget();

    private async UniTask ExecuteDecisionAsync(int index)
    {
      // A false result leaves the popup open, so another option can still be picked.
      if (await Model.ExecuteDecision(worldEvent.state, index))
        Hide();
    }

    protected override GameObject GetMainParent() => content.gameObject;

    protected override void EditorSetUp()
    {
      base.EditorSetUp();

      this.EnsureComponent(icon, out icon, "Content/IconHolder/Icon");
      this.EnsureComponent(hideButton, out hideButton, "Content/HideButton");
      this.EnsureComponent(description, out description, "Content/Description");
      this.EnsureComponent(nameText, out nameText, "Content/Name");
      this.EnsureArray(buttons, out buttons);
    }
  }
}
