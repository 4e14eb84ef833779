/*
 * Drives a priority widget with plus and minus buttons and a numeric text field. Subclasses supply
 * the current value through Prio and apply changes through ChangePriority. Button clicks and typed
 * text both go through ChangePrio. ChangePrio applies the value, updates which buttons can be
 * clicked, and writes the stored value back into the field. SetUp must be called once the subclass
 * can read Prio, so that the field and buttons show the current value.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI {

public abstract class BasePriorityPanel : GameMB {

    [SerializeField] Button plusButton, minusButton;
    [SerializeField] TMP_InputField input;

    protected abstract int Prio { get; }

    protected abstract void ChangePriority(int prio);


    void Start() {
        StartButtons();
        PrepareForInput();
    }


    void StartButtons() {
        plusButton.AddCallback(OnPlusClicked);
        minusButton.AddCallback(OnMinusClicked);
    }


    void PrepareForInput() {
        input.onValueChanged.AddListener(OnInputChanged);
    }


    public void SetUp() {
        SetUpInput(Prio);
        RefreshButtons();
    }


    void SetUpInput(int current) {
        input.text = current.ToString();
    }


    /// <summary>
    /// An emptied field counts as 0. Text that does not parse, such as a lone "-", is ignored and
    /// leaves the priority unchanged.
    /// </summary>
    void OnInputChanged(string text) {
        if (text.IsNone()) {
            OnValueChanged(0);
            return;
        }
        if (!int.TryParse(text, out var amount)) {
            return;
        }
        OnValueChanged(amount);
    }


    void OnValueChanged(int amount) {
        ChangePrio(amount);
    }


    void OnPlusClicked() {
        ChangePrio(Prio + 1);
    }


    void OnMinusClicked() {
        ChangePrio(Prio - 1);
    }


    /// <summary>
    /// The equality guard ends the feedback loop. SetUpInput rewrites input.text, which raises
    /// onValueChanged and comes back here with the value already stored, so nothing happens the
    /// second time.
    /// </summary>
    void ChangePrio(int newValue) {
        if (newValue == Prio) {
            return;
        }

        ChangePriority(newValue);
        RefreshButtons();
        // The field is refilled from Prio rather than newValue, so it shows whatever
        // ChangePriority actually stored.
        SetUpInput(Prio);
    }


    void RefreshButtons() {
        // The buttons stop at -5 and 5. For example, with Prio 5 plus is disabled and minus stays
        // enabled.
        minusButton.interactable = Prio > -5;
        plusButton.interactable = Prio < 5;
    }


    void EditorSetUp() {
        this.EnsureComponent(plusButton, out plusButton, "Plus");
        this.EnsureComponent(minusButton, out minusButton, "Minus");
        this.EnsureComponent(input, out input, "InputField");
    }
}

}
