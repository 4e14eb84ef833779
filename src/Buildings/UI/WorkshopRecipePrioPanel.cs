/*
 * Plus and minus buttons for a recipe's priority. A click changes the state's prio and passes the
 * state to the callback; the panel does not refresh itself. Its buttons and counter update only
 * when SetUp runs again, which the workshop panel's callback does by rebuilding all recipe
 * buttons.
 */
namespace Rendania.Buildings.UI
{
    using System;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    public class WorkshopRecipePrioPanel : GameMB
    {
        [SerializeField] private Button plusButton;
        [SerializeField] private Button minusButton;
        [SerializeField] private TMP_Text counter;

        private WorkshopRecipeState state;
        private Action<WorkshopRecipeState> changeCallback;

        /// <summary>
        /// Read live from the state, so the counter shows whatever SetUp last saw.
        /// </summary>
        private int Prio => state.prio;

        void Start()
        {
            StartButtons();
        }

        #region Buttons
        private void StartButtons()
        {
            // Buttons are wired once at Start; SetUp only swaps the state and callback they act
            // on.
            plusButton.AddCallback(OnPlusClicked);
            minusButton.AddCallback(OnMinusClicked);
        }

        public void SetUp(WorkshopRecipeState state, Action<WorkshopRecipeState> changeCallback)
        {
            this.state = state;
            this.changeCallback = changeCallback;

            RefreshButtons();
            RefreshCounter();
        }

        private void OnPlusClicked()
        {
            state.prio++;
            changeCallback.Invoke(state);
        }

        private void OnMinusClicked()
        {
            state.prio--;
            changeCallback.Invoke(state);
        }

        private void RefreshButtons()
        {
            // The 0 to Workshop.MaxPrio range is kept by disabling buttons: at 0 minus is off, at
            // MaxPrio plus is off.
            minusButton.interactable = Prio > 0;
            plusButton.interactable = Prio < Workshop.MaxPrio;
        }

        private void RefreshCounter()
        {
            counter.text = Prio.ToString();
        }
        #endregion

        #region Editor

        private void EditorSetUp()
        {
            this.EnsureComponent(plusButton, out plusButton, "Plus");
            this.EnsureComponent(minusButton, out minusButton, "Minus");
            this.EnsureComponent(counter, out counter, "Counter/Text");
        }

        #endregion
    }
}
