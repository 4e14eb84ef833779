/*
 * Edits a ReactiveProperty<int> through a TMP input field and commits when editing ends. The text
 * is parsed, clamped to the min..max range from SetUp, written back to the field and pushed to the
 * property.
 */
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

namespace Rendania.View.Popups.GameMenu
{
  public class ReactiveInputFieldInt : MB
  {
    [SerializeField] TMP_InputField inputField;

    ReactiveProperty<int> property;

    /// <summary>
    /// Full int range until SetUp supplies the real limits.
    /// </summary>
    int min = int.MinValue;
    int max = int.MaxValue;

    void Start()
    {
      StartInputField();
    }

    void StartInputField()
    {
      inputField.onEndEdit.AddListener(OnInputChanged);
    }

    public void SetUp(ReactiveProperty<int> property, int min, int max)
    {
      this.property = property;

      this.min = min;
      this.max = max;

      SetWithoutNotify(property.Value);
    }

    void OnInputChanged(string text)
    {
      // Empty text stores 0, clamped to min..max.
      if (text.IsNone())
      {
        SetCurrentValue(Mathf.Clamp(0, min, max));
        return;
      }

      // Text that does not parse, including numbers beyond the int range, leaves the property
      // unchanged and restores its value in the field.
      if (!int.TryParse(text, out int newAmount))
      {
        SetWithoutNotify(property.Value);
        return;
      }

      // E.g. with min 1 and max 60, "120" stores 60 and the field shows "60".
      newAmount = Mathf.Clamp(newAmount, min, max);
      SetCurrentValue(newAmount);
    }

    void SetCurrentValue(int amount)
    {
      SetWithoutNotify(amount);
      property.Value = amount;
    }

    void SetWithoutNotify(int amount)
    {
      inputField.SetTextWithoutNotify(amount.ToString());
    }

    void EditorSetUp()
    {
      this.EnsureComponent(inputField, out inputField, "InputField");
    }
  }
}
