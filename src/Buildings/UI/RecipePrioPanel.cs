/*
 * Plus and minus control that edits a RecipeState's prio field directly, whereas
 * HearthFuelPrioPanel goes through a service. Each click changes prio by one and then passes the
 * same state to the callback. The buttons and counter are refreshed in SetUp. With
 * GathererHutRecipeSlot, the callback is GathererHutPanel.OnPrioChanged, whose rebuild calls SetUp
 * on these panels again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Rendania.Model;

namespace Rendania.Buildings.UI
{
    public class RecipePrioPanel : GameMB
    {

        [SerializeField] Button plusButton;
        [SerializeField] Button minusButton;
        [SerializeField] TMP_Text counter;

        RecipeState state;
        Action<RecipeState> changeCallback;

        /// <summary>
        /// Read live from the shared state, so any holder of the same RecipeState sees the change.
        /// </summary>
        int Prio => state.prio;


        void Start()
        {
            StartButtons();
        }

        void StartButtons()
        {
            plusButton.AddCallback(OnPlusClicked);
            minusButton.AddCallback(OnMinusClicked);
        }


        public void SetUp(RecipeState state, Action<RecipeState> changeCallback)
        {
            this.state = state;
            this.changeCallback = changeCallback;

            RefreshButtons();
            RefreshCounter();
        }

        void OnPlusClicked()
        {
            // The state is changed before the callback, so the callback already sees the new
            // priority.
            state.prio += 1;
            changeCallback(state);

        }

        void OnMinusClicked()
        {
            state.prio -= 1;
            changeCallback(state);

        }

        void RefreshButtons()
        {
            // Limits the priority to 0 to 3 by disabling minus at 0 and plus at 3.
            minusButton.interactable = Prio > 0;
            plusButton.interactable = Prio < 3;
        }

        void RefreshCounter() => counter.text = Prio.ToString();

        void EditorSetUp()
        {
            this.EnsureComponent(plusButton, out plusButton, "Plus");
            this.EnsureComponent(minusButton, out minusButton, "Minus");
            this.EnsureComponent(counter, out counter, "Counter/Text");
        }
    }
}
