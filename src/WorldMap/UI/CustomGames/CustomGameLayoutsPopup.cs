/*
 * Opens a popup listing the stored custom game layouts and returns, as an awaitable, the layout
 * the player picks for saving or loading. GetPickedLayout sets the mode, creates a new completion
 * source, fills the header and slots, shows the popup and waits. A slot click completes the wait
 * with that layout, and the close button completes it with null, so callers must treat null as a
 * cancel.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Rendania.Model.State.CustomGames;
using Rendania.View.Popups;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI.CustomGames
{
    public class CustomGameLayoutsPopup : Popup
    {
        [SerializeField] private Button closeButton;
        [SerializeField] private TMP_Text header;
        [SerializeField] private List<CustomGameLayoutSlot> slots;

        private bool isSave;
        private UniTaskCompletionSource<CustomGameLayout> task;

        protected override void Start()
        {
            base.Start();

            StartButtons();
        }

        private void StartButtons()
        {
            closeButton.AddCallback(Cancel);
        }

        public async UniTask<CustomGameLayout> GetPickedLayout(bool isSave)
        {
            this.isSave = isSave;
            // A new source on each call means a result from an earlier opening cannot complete
            // this request.
            task = new UniTaskCompletionSource<CustomGameLayout>();

            SetUpHeader();
            SetUpSlots();

            AnimateShow();

            return await task.Task;
        }

        private void SetUpHeader()
        {
            header.text = GetText(isSave ? "WorldUI_CustomGamesLayout_Header_Save" : "WorldUI_CustomGamesLayout_Header_Load");
        }

        private void SetUpSlots()
        {
            int index = 0;

            // One slot per stored layout, in state order; extra pooled slots are hidden below.
            foreach (CustomGameLayout layout in CustomGamesService.State.layouts)
            {
                this.GetOrCreate(slots, index++).SetUp(layout, isSave, OnLayoutPicked);
            }

            this.HideRest(slots, index);
        }

        private void Cancel()
        {
            Hide();
            SetResult(null);
        }

        private void OnLayoutPicked(CustomGameLayout layout)
        {
            Hide();
            SetResult(layout);
        }

        private void SetResult(CustomGameLayout layout)
        {
            // TrySetResult ignores any completion after the first, so only the first close or pick
            // is returned.
            task.TrySetResult(layout);
        }

        protected override GameObject GetMainParent()
        {
            return content.gameObject;
        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();

            this.EnsureComponent(closeButton, out closeButton, "Content/CloseButton");
            this.EnsureComponent(header, out header, "Content/Header");
            this.EnsureArray(slots, out slots);
        }
    }
}
