/*
 * Edits a whole-number limit through a text field and plus and minus buttons, passing each change
 * to the callback given in SetUp. Every change goes through OnValueChanged, which rewrites the
 * field, refreshes the buttons and notifies the callback.
 */
using System;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Services;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rendania.View.Popups.Recipes
{
  public class GlobalRecipeLimitPanel : GameMB
  {
    [SerializeField] Button plusButton;
    [SerializeField] Button minusButton;
    [SerializeField] TMP_InputField input;

    int current;
    Action<int> onValueChanged;

    void Start()
    {
      PrepareForInput();
      StartButtons();
    }

    void PrepareForInput()
    {
      input.onValueChanged.AddListener(OnInputChanged);
    }

    void StartButtons()
    {
      plusButton.AddCallback(OnPlusClicked);
      minusButton.AddCallback(OnMinusClicked);
    }

    /// <summary>
    /// Shows the given value without calling the callback; only later edits do.
    /// </summary>
    public void SetUp(int current, Action<int> onValueChanged)
    {
      this.current = current;
      this.onValueChanged = onValueChanged;
      SetUpInput();
      RefreshButtons();
      SetActive(true);
    }

    void SetUpInput()
    {
      input.text = GetTextFor(current);
    }
    /// <summary>
    /// Zero is shown as a dash instead of a number.
    /// </summary>
    string GetTextFor(int amount)
    {
      if (amount == 0)
        return "-";

      return amount.ToString();
    }
    void OnInputChanged(string text)
    {
      if (text.IsNone())
      {
        OnValueChanged(0);
        return;
      }

      // Dashes are stripped, so typing -5 gives 5. The dash shown for zero becomes an empty
      // string, fails to parse, and the current text is put back.
      var noMinus = text.Replace("-", "");
      if (!int.TryParse(noMinus, out var parsed))
      {
        input.SetTextWithoutNotify(GetTextFor(current));
        return;
      }

      OnValueChanged(parsed);
    }
    void OnSliderValueChanged(float amount) => OnValueChanged(Mathf.RoundToInt(amount));
    void OnValueChanged(int amount)
    {
      current = amount;
      SetUpInput();
      RefreshButtons();
      onValueChanged(amount);
    }
    void RefreshButtons()
    {
      // Buttons only disable at the bounds; typed values are not clamped, stepped values are
      // clamped to 0 and the maximum.
      minusButton.interactable = current > 0;
      plusButton.interactable = current < MB.Settings.maxProductionLimit;
    }
    /// <summary>
    /// Each step is clamped, to the maximum on plus and to zero on minus. From 3 with the More
    /// modifier held, minus gives max(3 - 10, 0) = 0.
    /// </summary>
    void OnPlusClicked()
      => OnValueChanged(Mathf.Min(current + GetModifiedAmount(), MB.Settings.maxProductionLimit));
    void OnMinusClicked()
      => OnValueChanged(Mathf.Max(current - GetModifiedAmount(), 0));
    /// <summary>
    /// More is checked before Control, so holding both steps by 10.
    /// </summary>
    int GetModifiedAmount()
    {
      if (MB.InputService.IsTriggering(MB.InputConfig.InputModifierMore))
        return 10;
      if (MB.InputService.IsTriggering(MB.InputConfig.InputModifierControl))
        return 5;
      return 1;
    }

    void EditorSetUp()
    {
      this.EnsureComponent(plusButton, out plusButton, "Plus");
      this.EnsureComponent(minusButton, out minusButton, "Minus");
      this.EnsureComponent(input, out input, "InputField");
    }
  }
}
