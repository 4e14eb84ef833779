/*
 * Lets the player choose exactly as many buildings as there are wildcard picks left, from the
 * blueprints the search bar offers. Show clears earlier picks and lowers the stored pick count to
 * the number of blueprints still pickable. It then hands Rebuild to the search bar, which calls it
 * with each filtered list. Clicking a slot toggles that building in the picks list, and Confirm is
 * enabled only when the count matches. Confirming removes the remaining charges, unlocks every
 * picked building and hides.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings;
using Rendania.View.Popups;
using Rendania.View.UI;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Rendania.View.HUD
{
    public class WildcardPopup : Popup
    {
        [SerializeField] Button hideButton;
        [SerializeField] Button confirmButton;
        [SerializeField] WildcardSearchBar searchBar;
        [SerializeField] TMP_Text picksText;

        [SerializeField] GridLayout layout;
        [SerializeField] List<WildcardSlot> slots;

        private readonly List<BuildingModel> picks = new List<BuildingModel>();

        protected override void Start()
        {
            StartButton();
            PrepareForEvents();
            base.Start();
        }

        void StartButton()
        {
            hideButton.AddCallback(Hide);
            confirmButton.AddCallback(Confirm);
        }

        void PrepareForEvents() =>
            GameMB.GameBlackboardService.WildcardPopupRequested.Subscribe(_ => Show()).AddTo(this);

        void Show()
        {
            ClearPicks();
            // Clamping runs before the slots and confirm button are set up. For example, a stored
            // count of 3 with only 2 pickable blueprints is set to 2.
            ClampPicks();
            SetUpSearchBar();
            UpdateConfirmButton();
            AnimateShow();
        }

        void SetUpSearchBar() => searchBar.SetUp(Rebuild);
        void Rebuild(List<BuildingModel> buildings)
        {
            RebuildSlots(buildings);
            UpdateConfirmButton();
        }

        void RebuildSlots(List<BuildingModel> buildings)
        {
            var i = 0;
            // Each slot's highlight comes from the picks list, so picks survive a new search that
            // rebuilds the grid. Picked buildings that the filter hides stay in picks.
            foreach (var model in buildings)
                GetOrCreate(slots, i++).SetUp(model, IsPicked(model), OnSlotClicked);
            HideRest(slots, i);
            layout.Rebuild(slots);
        }

        void OnSlotClicked(WildcardSlot slot)
        {
            // A second click on the same building removes it. picks holds no duplicates, because
            // Add runs only when Contains is false.
            if (IsPicked(slot.GetModel()))
            {
                picks.Remove(slot.GetModel());
                slot.Unpick();
            }
            else
            {
                picks.Add(slot.GetModel());
                slot.Pick();
            }

            UpdateConfirmButton();
        }

        bool IsPicked(BuildingModel model) => picks.Contains(model);

        void ClearPicks() => picks.Clear();

        void UpdateConfirmButton()
        {
            // An exact match is required. With 2 picks left, choosing 1 or 3 buildings leaves the
            // button disabled, since nothing stops the player adding more.
            confirmButton.interactable = picks.Count == GameMB.EffectsService.GetWildcardPicksLeft();
            picksText.text = GetText("GameUI_WildcardPopup_Picks", picks.Count, GameMB.EffectsService.GetWildcardPicksLeft());
        }

        void Confirm()
        {
            Assert.IsTrue(picks.Count == GameMB.EffectsService.GetWildcardPicksLeft());
            RemoveCharges();
            GrantPicks();
            ClearPicks();
            Hide();
        }

        /// <summary>
        /// Charges are removed by granting minus the number left, for example -2 when two remain.
        /// </summary>
        void RemoveCharges() => GameMB.EffectsService.GrantWildcardPick(-GameMB.EffectsService.GetWildcardPicksLeft());

        void GrantPicks()
        {
            foreach (var pick in picks)
                GameMB.GameContentService.Unlock(pick);
        }

        protected override GameObject GetMainParent() => content.gameObject;

        void ClampPicks()
        {
            // Writes the effects state directly, so after this the stored count is no higher than
            // CountBlueprintsLeft.
            GameMB.StateService.Effects.wildcardPicks =
                Mathf.Min(GameMB.StateService.Effects.wildcardPicks, searchBar.CountBlueprintsLeft());
        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureArray(slots, out slots);
            this.EnsureComponent(layout, out layout);
            this.EnsureComponent(hideButton, out hideButton, "Content/HideButton");
            this.EnsureComponent(confirmButton, out confirmButton, "Content/ConfirmButton");
            this.EnsureComponent(searchBar, out searchBar, "Content/SearchBar");
            this.EnsureComponent(picksText, out picksText, "Content/PicksText");
        }
    }
}
