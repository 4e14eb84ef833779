/*
 * Plus and minus control for a fuel good's burning priority, which HearthService stores by good
 * name. Each click writes the current priority plus or minus one, then calls the callback with the
 * good. The buttons and counter are refreshed only in SetUp, so they reflect a change once SetUp
 * runs again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Rendania.Model;

namespace Rendania.Buildings.UI
{
    public class HearthFuelPrioPanel : GameMB
    {
        [SerializeField] Button plusButton;
        [SerializeField] Button minusButton;
        [SerializeField] TMP_Text counter;

        GoodModel good;
        Action<GoodModel> changeCallback;


        void Start()
        {
            StartButtons();
        }

        void StartButtons()
        {
            plusButton.AddCallback(OnPlusClicked);
            minusButton.AddCallback(OnMinusClicked);
        }

        public void SetUp(GoodModel good, Action<GoodModel> changeCallback)
        {
            this.good = good;
            this.changeCallback = changeCallback;

            RefreshButtons();
            RefreshCounter();
        }

        void OnPlusClicked()
        {
            // The new value is computed from a fresh read of the service, not from a cached
            // number.
            GameMB.HearthService.SetPriority(good.Name, GetPrio() + 1);
            changeCallback(good);
        }

        void OnMinusClicked()
        {
            GameMB.HearthService.SetPriority(good.Name, GetPrio() - 1);
            changeCallback(good);
        }

        void RefreshButtons()
        {
            // The buttons keep the priority in the range 0 to 3: minus is disabled at 0 and plus
            // at 3.
            minusButton.interactable = GetPrio() > 0;
            plusButton.interactable = GetPrio() < 3;
        }

        void RefreshCounter() => counter.text = GetPrio().ToString();
        int GetPrio() => GameMB.HearthService.GetPriority(good.Name);

        void EditorSetUp()
        {
            this.EnsureComponent(plusButton, out plusButton, "Plus");
            this.EnsureComponent(minusButton, out minusButton, "Minus");
            this.EnsureComponent(counter, out counter, "Counter/Text");
        }
    }
}
