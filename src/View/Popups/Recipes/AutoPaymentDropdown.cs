/*
 * Shows the auto-payment choice as a dropdown and reports user changes through a callback. SetUp
 * stores the current type, builds the options and the listener only once, then selects the type.
 */
using System;
using System.Collections.Generic;
using Rendania.Model.State;
using TMPro;
using UnityEngine;
using static TMPro.TMP_Dropdown;

namespace Rendania.View.Popups.Recipes
{
  public class AutoPaymentDropdown : GameMB
  {
    [SerializeField] TMP_Dropdown dropdown;

    AutoPaymentType type;
    Action<AutoPaymentType> callback;

    bool initialized;
    
    public void SetUp(AutoPaymentType type, Action<AutoPaymentType> callback)
    {
      this.type = type;
      this.callback = callback;
      CheckForDropdownInit();
      SetValue(type);
    }

    void CheckForDropdownInit()
    {
      // Guards against adding a second listener when a reused slot calls SetUp again.
      if (initialized)
        return;

      PrepareDropdown();
      PrepareForInput();
      initialized = true;
    }
    void SetValue(AutoPaymentType type)
    {
      // This works because the option order matches the enum's numeric values. SetUp stores the
      // type first, so the change event this assignment raises finds an equal type and skips the
      // callback.
      dropdown.value = (int)type;
    }

    void PrepareForInput()
    {
      dropdown.onValueChanged.AddListener(OnTypeChanged);
    }

    void OnTypeChanged(int index)
    {
      if (type == (AutoPaymentType)index)
        return;

      type = (AutoPaymentType)index;
      callback(type);
    }

    void PrepareDropdown()
    {
      dropdown.options = new List<OptionData>
      {
        new(GetText("GameUI_PaymentsPopup_AutoType_None")),
        new(GetText("GameUI_PaymentsPopup_AutoType_Instant")),
        new(GetText("GameUI_PaymentsPopup_AutoType_End")),
      };
    }

    void EditorSetUp()
    {
      this.EnsureComponent(dropdown, out dropdown);
    }
  }
}
