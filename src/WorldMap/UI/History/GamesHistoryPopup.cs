/*
 * Popup listing past games. It opens when BlackboardService.GamesHistoryPopupRequested fires,
 * rebuilds one slot per history record on every opening, then plays the show animation if the
 * event asks for it. The hide button closes it.
 */
using System.Collections.Generic;
using Rendania.View.Popups;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI.History
{
    public class GamesHistoryPopup : Popup
    {
        [SerializeField]
        Button hideButton;
        [SerializeField]
        List<GameHistorySlot> slots;


        protected override void Start()
        {
            base.Start();
            StartButtons();
            PrepareForEvents();
        }


        void StartButtons()
        {
            hideButton.OnClickAsObservable()
                .Subscribe( _ => Hide() )
                .AddTo( this );
        }

        void PrepareForEvents()
        {
            // Subscribed in Start and tied to this object's lifetime with AddTo, and the event's
            // bool is passed on as the play-animation flag.
            BlackboardService.GamesHistoryPopupRequested
                .WhenActive( this )
                .Subscribe( Show )
                .AddTo( this );
        }

        void Show( bool playShowAnim )
        {
            // Slots are filled before animating so the records are in place when the popup
            // animates in.
            SetUpSlots();
            AnimateShow( playShowAnim );
        }

        void SetUpSlots()
        {
            var count = 0;
            foreach ( var record in MetaStateService.GamesHistory.records )
                GetOrCreate( slots, count++ ).SetUp( record );

            HideRest( slots, count );
        }

        protected override GameObject GetMainParent()
            => content.gameObject;


        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent( hideButton, out hideButton, "Content/HideButton" );
            this.EnsureArray( slots, out slots );
        }
    }
}
