/*
 * One purchasable good in a pick list. It shows the good with its amount and the cost, coloured by
 * whether it is affordable. SetUp must run before any click, because a click hands the stored
 * state to the caller's callback. When the slot is off, ButtonAdv refuses the click, and the icon
 * turns grey.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UniRx;
using Rendania.Model.State;
using Rendania.View.HUD;
using Rendania.View.UI;
using Rendania.Model;

namespace Rendania.View.Menu.Pick
{
    public class GoodPickSlot : MB
    {
        [SerializeField] GoodSlot goodSlot;
        [SerializeField] TMP_Text costText;
        [SerializeField] ButtonAdv button;

        GoodPickState state;
        Action<GoodPickState> onClicked;

        void Start()
        {
            button.OnClick.Subscribe(_ => OnClick()).AddTo(this);
        }

        public void SetUp(GoodPickState state, bool isOn, bool canAfford, Action<GoodPickState> onClicked)
        {
            this.state = state;
            this.onClicked = onClicked;
            
            SetUpButton(isOn);
            SetUpGoodSlot();
            SetUpCost(canAfford);
            
            SetAsLast();
            SetActive(true);
        }

        void SetUpButton(bool isOn)
        {
            button.CanInteract = isOn;
            // A null material restores the image's default look, and the greyscale material marks
            // an option that is off.
            goodSlot.GetIcon().material = isOn ? null : Prefabs.UIGreyscaleMaterial;
        }

        void SetUpGoodSlot()
        {
            goodSlot.SetUp(new Good(state.name, state.amount));
        }

        void SetUpCost(bool canAfford)
        {
            costText.text = state.cost.ToString();
            // The colour depends only on canAfford, not on whether the button is on. A slot can
            // therefore be clickable with a red cost, or greyed out with a green one.
            costText.color = canAfford ? Colors.LightGreen : Colors.LightRed;
        }

        void OnClick()
        {
            onClicked.Invoke(state);
        }

        void EditorSetUp()
        {
            this.EnsureComponent(ref button);
            this.EnsureComponent(ref goodSlot);
            this.EnsureComponent(ref costText, "CostBadge/Text");
        }
    }
}
