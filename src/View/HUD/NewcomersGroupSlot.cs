/*
 * Shows one selectable newcomers group as a clickable slot, with one NewcomerSlot per race and a
 * row of goods. The click hands the stored group to the callback given in SetUp.
 */
using Rendania.Model;
using Rendania.Model.State;
using Rendania.Services;
using Rendania.View.HUD.Result;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD
{
  public class NewcomersGroupSlot : GameMB
  {

    [SerializeField] List<NewcomerSlot> slots;
    [SerializeField] List<GoodSlot> goodsSlots;
    [SerializeField] Button button;

    NewcomersGroup group;
    int index;
    Action<NewcomersGroup> callback;

    private void Start()
    {
      button.onClick.AddListener(OnClick);
    }

    public void SetUp(NewcomersGroup group, int index, Action<NewcomersGroup> callback)
    {
      this.group = group;
      this.index = index;
      this.callback = callback;

      SetUpSlots(group);
      SetUpGoods();
      // Called directly so the button's interactable state is correct before the slot is shown.
      // After that, it is polled every frame.
      Update();

      SetActive(true);
    }

    /// <summary>
    /// Works only after SetUp has stored a callback.
    /// </summary>
    void OnClick()
    {
      callback(group);
    }

    void SetUpSlots(NewcomersGroup group)
    {
      int index = 0;

      foreach (var o in group.races)
      {
        // Each race entry gives the race key, resolved through Settings, and its amount. Slots are
        // reused by position and created when needed.
        this.GetOrCreate(slots, index++).SetUp(Settings.GetRace(o.Key), o.Value);
      }

      this.HideRest(slots, index);
    }

    void SetUpGoods()
    {
      SetUpGoods(goodsSlots, group.goods);
    }

    /// <summary>
    /// The index is checked against NewcomersService each frame, so the button follows whether this
    /// option can still be picked.
    /// </summary>
    private void Update()
    {
      button.interactable = NewcomersService.CanPickOption(index);
    }

    void EditorSetUp()
    {
      this.EnsureComponent(button, out button, "Button", 0);
      this.EnsureArray(slots, out slots, null, 0);
      this.EnsureArray(goodsSlots, out goodsSlots, null, 0);
    }
  }
}
