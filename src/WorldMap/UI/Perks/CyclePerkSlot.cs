/*
 * One slot in the cycle perks list. SetUp resolves the perk's effect model from its state, shows a
 * stacks badge when the perk has more than one stack, and passes the model to the effect slot.
 * Hovering shows the CyclePerkTooltip with both the state and the model, and moving the pointer
 * away hides it.
 */
using Rendania.Model.Meta;
using Rendania.View;
using Rendania.View.HUD;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Rendania.View.World.HUD;

namespace Rendania.WorldMap.UI.Perks
{
    public class CyclePerkSlot : WorldMB, ISlot, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField]
        RectTransform rect;
        [SerializeField]
        CycleEffectSlot effectSlot;
        [SerializeField]
        TMP_Text stacksText;
        [SerializeField]
        GameObject stacksParent;

        CyclePerkState state;
        CycleEffectModel model;


        public void SetUp( CyclePerkState state )
        {
            this.state = state;

            // The model must be resolved first because SetUpEffectSlot and the tooltip both use
            // it.
            SetUpModel();
            SetUpStacks();
            SetUpEffectSlot();
        }

        void SetUpModel()
        {
            model = MB.Settings.GetCycleEffect( state.model );
        }

        void SetUpEffectSlot()
        {
            effectSlot.SetUp( model );
        }

        void SetUpStacks()
        {
            // Slots without a badge object skip stack display entirely.
            if ( stacksParent == null )
                return;

            // A single stack hides the badge, while 3 stacks show it with the text x3.
            stacksParent.SetActive( state.stacks > 1 );
            stacksText.text = $"x{state.stacks}";
        }

        void IPointerEnterHandler.OnPointerEnter( PointerEventData eventData )
        {
            GetTooltip()?.Show( RectTransform, GetTooltipSettings(), state, model );
        }

        void IPointerExitHandler.OnPointerExit( PointerEventData eventData )
        {
            GetTooltip()?.Hide( RectTransform );
        }

        CyclePerkTooltip GetTooltip() => MB.TooltipsService.Get<CyclePerkTooltip>();

        /// <summary>
        /// Uses a TooltipSettingsOverride on this slot if one is present.
        /// </summary>
        TooltipSettings GetTooltipSettings()
            => GetComponent<TooltipSettingsOverride>()?.settings;


        private void EditorSetUp()
        {
            this.EnsureComponent( rect, out rect );
            this.EnsureComponent( effectSlot, out effectSlot );
            this.EnsureComponent( stacksText, out stacksText, "StacksBadge/Counter" );
            EnsureComponent( stacksParent, out stacksParent, "StacksBadge" );
        }
    }
}
