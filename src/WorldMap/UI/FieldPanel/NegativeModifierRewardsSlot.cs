/*
 * Shows how many negative modifiers affect a world field: SetUp counts them, writes the number to
 * the counter and hides the slot when the count is 0.
 */
using System.Linq;
using TMPro;
using UnityEngine;

namespace Rendania.WorldMap.UI.FieldPanel
{
    public class NegativeModifierRewardsSlot : WorldMB
    {
        [SerializeField]
        TMP_Text counter;

        int modifiers;


        public void SetUp( WorldField field )
        {
            modifiers = CountNegativeModifiers( field );
            SetUpText();
            SetActive( modifiers > 0 );
        }

        /// <summary>
        /// Looks up each modifier that influences the field's position and counts those whose
        /// effect is not positive.
        /// </summary>
        int CountNegativeModifiers( WorldField field )
            => MB.WorldStateService.GetModifiersInfluencing( field.CubicPos )
                .Select( MB.Settings.GetModifier )
                .Count( m => !m.effect.IsPositive );

        void SetUpText()
        {
            counter.text = modifiers.ToString();
        }


        private void EditorSetUp()
        {
            this.EnsureComponent( counter, out counter, "Counter" );
        }
    }
}
