/*
 * Shows the active cycle perks as a grid of slots with an expand button. Once the map is ready it
 * sets up the button, fills the slots and subscribes to perk changes and to the CycleEnded phase,
 * and both of those refill the slots. When collapsed, only reducedAmount slots are filled, while
 * the button is always given the total perk count.
 */
using System.Collections.Generic;
using Rendania.View;
using Rendania.View.UI;
using UniRx;
using UnityEngine;

namespace Rendania.WorldMap.UI.Perks
{
    public class CyclePerksHUD : WorldMB
    {
        [SerializeField]
        private int reducedAmount = 6;
        [SerializeField]
        List<CyclePerkSlot> slots;
        [SerializeField]
        GridLayout layout;
        [SerializeField]
        ExpandButton expandButton;


        private void Start()
        {
            CallWhenMapReady( SetUp );
        }

        private void SetUp()
        {
            SetUpButton();
            OnPerksChanged();
            PepareForEvents();
        }

        private void PepareForEvents()
        {
            CyclePerksService.OnPerksChanged
                .Subscribe( _ => OnPerksChanged() )
                .AddTo( this );
            WorldBlackboardService.OnCycleEndPhase
                .Where( phase => phase == CycleEndPhase.CycleEnded )
                .Subscribe( _ => OnPerksChanged() )
                .AddTo( this );
        }

        void OnPerksChanged()
        {
            UpdateSlots();
            UpdateButton();
        }

        void UpdateSlots()
        {
            // Expanded means no limit, while collapsed caps at reducedAmount: with 9 perks and the
            // default 6, six slots are filled and the layout is rebuilt for six.
            var capacity = 
                expandButton.IsExpanded.Value 
                ? int.MaxValue 
                : reducedAmount;
            var count = 0;
            foreach( var perk in CyclePerksService.Perks )
            {
                if ( count >= capacity )
                    break;

                GetOrCreate( slots, count++ ).SetUp( perk );
            }

            HideRest( slots, count );
            layout.Rebuild( slots, count );
        }

        void SetUpButton()
        {
            expandButton.SetUp( reducedAmount );
            // SkipLatestValueOnSubscribe ignores the value current at subscribe time, so only
            // later expand or collapse changes refill the slots.
            expandButton.IsExpanded
                .SkipLatestValueOnSubscribe()
                .Subscribe( _ => UpdateSlots() )
                .AddTo( this );
            // The HUD starts expanded, showing all perks.
            expandButton.IsExpanded.Value = true;
        }

        void UpdateButton()
        {
            expandButton.UpdateButton( SumSlots() );
        }

        int SumSlots()
            => CyclePerksService.Perks.Count;


        private void EditorSetUp()
        {
            this.EnsureComponent( expandButton, out expandButton, "Button" );
            this.EnsureComponent( layout, out layout, "Slots" );
            this.EnsureArray( slots, out slots );
        }
    }
}
