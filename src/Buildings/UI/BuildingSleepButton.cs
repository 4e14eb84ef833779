/*
 * Toggles a building between sleeping and awake through a button or a keyboard shortcut. SetUp
 * stores the building and refreshes at once. After that, Unity's per-frame Update polls the
 * shortcut and reapplies visibility, vertical position, label and icon from the building's current
 * state. The tooltip trigger pulls its name and description through callbacks, and these are
 * refreshed after every toggle.
 */
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Services;
using Rendania.Services.UI;
using Rendania.View.HUD;
using RedBlueGames.Tools.TextTyper;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI {

public class BuildingSleepButton : GameMB {

    [Header("Settings")]
    [SerializeField] float defaultYPos = -174.03f;
    [SerializeField] float cantMoveYPos = -66.9f;

    [Header("Refs")]
    [SerializeField] Image icon;
    [SerializeField] Button button;
    [SerializeField] TMP_Text label;
    [SerializeField] SimpleTooltipRemoteTrigger trigger;

    [Header("Manual Refs")]
    [SerializeField] Sprite sleepingIcon;
    [SerializeField] Sprite notSleepingIcon;

    Building building;


    void Start() {
        StartButtons();
        StartTriggers();
    }

    void StartTriggers() {
        trigger.SetUp(GetTooltipName, GetTooltipDesc);
    }


    void StartButtons() {
        button.AddCallback(OnClick);
    }


    /// <summary>
    /// Update is called directly so the button shows the new building's state immediately, without
    /// waiting for the next frame.
    /// </summary>
    public void SetUp(Building building) {
        this.building = building;
        CheckActivation();
        Update();
    }


    void CheckActivation() {
        SetActive(building.CanSleep());
    }


    void Update() {
        if (WasShortcutClicked()) {
            OnClick();
        }

        CheckActivation();
        UpdatePosition();
        UpdateLabel();
        UpdateIcon();
    }


    /// <summary>
    /// The Y position depends on whether the building can be moved. It is defaultYPos when the
    /// building can be moved and cantMoveYPos when it cannot, which shifts the button into the
    /// space left by the missing move control.
    /// </summary>
    void UpdatePosition() {
        RectTransform.SetAnchoredY(ConstructionService.CanBeMoved(building) ? defaultYPos : cantMoveYPos);
    }


    bool WasShortcutClicked() {
        // The shortcut only acts while the button is interactable, so a disabled button cannot be
        // toggled from the keyboard.
        return button.interactable && InputService.WasTriggered(InputConfig.SleepBuilding);
    }


    void OnClick() {
        if (building.IsSleeping.Value) {
            building.WakeUp();
        } else {
            building.Sleep();
        }

        // The tooltip texts are pulled again because both the label in the name and the building
        // state have just flipped.
        trigger.RefreshTexts();
        PlayRegularClickSound();
    }


    void UpdateLabel() {
        label.text = GetLabel();
    }


    void UpdateIcon() {
        var needed = building.IsSleeping.Value
            ? sleepingIcon
            : notSleepingIcon;

        // The sprite is assigned only when it differs, so the Image is not touched every frame.
        if (icon.sprite != needed) {
            icon.sprite = needed;
        }
    }


    /// <summary>
    /// The tooltip name is the same label the button shows, followed by the shortcut's display
    /// string.
    /// </summary>
    string GetTooltipName() {
        return GetLabel()
            + InputService.GetOptionalControlDisplayString(InputConfig.SleepBuilding);
    }


    string GetTooltipDesc() {
        return GetText(IsBuildingFinished()
            ? Texts.UI.BuildingPanelTexts.SleepButton_TooltipDesc_Default
            : Texts.UI.BuildingPanelTexts.SleepButton_TooltipDesc_Construction);
    }


    string GetLabel() {
        return GetText(building.IsSleeping.Value
            ? Texts.UI.BuildingPanelTexts.SleepButton_Label_WakeUp
            : Texts.UI.BuildingPanelTexts.SleepButton_Label_Sleep);
    }


    bool IsBuildingFinished() {
        return building.BuildingState.finished;
    }


    void EditorSetUp() {
        this.EnsureComponent(button, out button);
        this.EnsureComponent(trigger, out trigger);

        this.EnsureComponent(label, out label, "Label");
        this.EnsureComponent(icon, out icon, "Icon");
    }

}

}
