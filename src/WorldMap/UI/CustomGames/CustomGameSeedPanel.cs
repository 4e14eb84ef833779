/*
 * Keeps a custom game seed as text in an input field. SetUp fills the field with a random seed,
 * the button rerolls it, and GetSeed parses whatever the player typed.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI.CustomGames
{
    public class CustomGameSeedPanel : MB
    {
        [SerializeField] private TMP_InputField input;
        [SerializeField] private Button button;


        private void Start()
        {
            StartButton();
        }

        private void StartButton()
        {
            // The button is hooked up in Start, so it rerolls only after the component has
            // started.
            button.AddCallback(SetRandomSeed);
        }


        public void SetUp()
        {
            SetRandomSeed();
        }

        /// <summary>
        /// Empty or non-numeric text is replaced with a fresh random seed, which is shown in the
        /// field and returned.
        /// </summary>
        public int GetSeed()
        {
            // A number outside the int range, such as 3000000000, also fails TryParse and is
            // replaced in the same way.
            if (!int.TryParse(input.text, out int seed))
            {
                seed = RNG.Int();
                SetLayout(seed);
            }
            return seed;
        }

        /// <summary>
        /// Only the field text holds the seed, so GetSeed reparses it on every call.
        /// </summary>
        private void SetRandomSeed()
        {
            input.text = RNG.Int().ToString();
        }

        public void SetLayout(int seed)
        {
            input.text = seed.ToString();
        }


        #region Editor

        private void EditorSetUp()
        {
            this.EnsureComponent(input, out input, "InputField");
            this.EnsureComponent(button, out button, "Button");
        }

        #endregion
    }
}
