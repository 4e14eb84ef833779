/*
 * Makes each listed button close the linked popup, adding the listeners once in Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.Popups
{
  public class PopupsPanel : GameMB
  {
    [SerializeField] Popup popup;
    [SerializeField] List<Button> buttons;

    void Awake()
    {
      foreach (var b in buttons)
        b.onClick.AddListener(popup.Hide);
    }

    void EditorSetUp()
    {
      this.EnsureArray(buttons, out buttons);
    }
  }
}
