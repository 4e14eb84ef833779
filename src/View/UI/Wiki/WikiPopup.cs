/*
 * The wiki popup. Once the meta controller is ready it builds one category button per panel. It
 * switches category panels when a button or a panel requests one, and announces its opening and
 * closing on the blackboard. current holds the shown panel. OnCategoryRequested hides that panel
 * and unpicks its button, then shows and picks the new one, and opens the popup if it is hidden.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Rendania.View.Popups;
using Rendania.Expedition;
using Rendania.Buildings;
using UniRx;

namespace Rendania.View.UI.Wiki
{
    public class WikiPopup : Popup
    {
        [SerializeField] private Button closeButton;
        [SerializeField] private WikiCategoryPanel[] panels;
        [SerializeField] private List<WikiCategoryButton> categoryButtons;

        private WikiCategoryPanel current;

        // ---

        protected override void Start()
        {
            base.Start();
            StartButtons();
            
            CallWhenMetaControllerReady(SetUp);
        }

        private void SetUp()
        {
            int i = 0;
            foreach (var panel in panels)
                GetOrCreate(categoryButtons, i++).SetUp(panel, OnCategoryRequested);

            HideRest(categoryButtons, i);
            
            // Each panel is handed OnCategoryRequested as well, so panels can also request a
            // category.
            foreach (var panel in panels)
                panel.SetUp(OnCategoryRequested);
        }

        private void OnCategoryRequested(WikiCategoryPanel panel)
        {
            // switch category and update the display
            if (panel != current)
            {
                HideCurrent();

                current = panel;

                ShowCurrent();
            }

            if (!IsShown())
                Show();
        }

        private void Show()
        {
            AnimateShow();
            
            MB.BlackboardService.WikiPopupShown.OnNext(Unit.Default);
        }
        
        private void HideCurrent()
        {
            if (current == null)
                return;

            current.Hide();
            // First throws if a panel has no button; SetUp creates one button per panel, which
            // keeps this lookup valid.
            categoryButtons.First(cb => cb.Panel == current).Unpick();
        }

        private void ShowCurrent()
        {
            if (current == null)
                return;

            current.Show();
            categoryButtons.First(cb => cb.Panel == current).Pick();
        }
        
        private void StartButtons()
        {
            closeButton.AddCallback(Hide);
        }
        
        protected override GameObject GetMainParent() => content.gameObject;

        // ---
        
        public override void Hide()
        {
            // current is not cleared, so a later request for the same panel reopens the popup
            // without switching.
            base.Hide();
            
            MB.BlackboardService.WikiPopupClosed.OnNext(Unit.Default);
        }

        #region Editor
        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            EnsureComponent(closeButton, out closeButton, "Content/HideButton");
            EnsureArray(panels, out panels);
            EnsureArray(categoryButtons, out categoryButtons);
        }
        #endregion
    }
}
