/*
 * Slot for one good with a tracking toggle and a limit marker. SetUp stores the good and shows it,
 * sets the toggle from the stored tracking state and shows the marker only when a limit is active
 * for the good's name. It then activates the slot. Toggling writes tracking back to the storage
 * prefs, and a right click opens the storage tooltip for the same good.
 */
using Rendania.Model;
using Rendania.View;
using Rendania.View.HUD;
using UnityEngine;
using UnityEngine.Events;

namespace Rendania.WorldMap.UI.CustomGames
{
    public class SimpleStorageGoodSlot : BaseStorageGoodSlot
    {
        [SerializeField] GoodSlot slot;
        [SerializeField] ToggleMultiButton toggle;
        [SerializeField] MultiButton button;
        [SerializeField] GameObject limitMarker;

        Good good;

        void Start()
        {
            // Registered once. The tooltip reads the good field at click time, so it follows the
            // latest SetUp.
            button.AddRightListener(ShowTooltip);
        }

        public override void SetUp(Good good)
        {
            this.good = good;

            SetUpSlot();
            SetUpToggle();
            SetUpLimitMarker();
            Activate();
        }

        void SetUpSlot()
        {
            slot.SetUp(good);
        }

        void SetUpToggle()
        {
            toggle.SetUp(
                StoragePrefsService.IsTracked(good),
                OnTrackingChanged
            );
        }

        void SetUpLimitMarker()
        {
            limitMarker.SetActive(StoragePrefsService.IsLimitActive(good.name));
        }

        void OnTrackingChanged(bool isOn)
        {
            if (isOn) StoragePrefsService.Track(good);
            else StoragePrefsService.Untrack(good);
        }

        void ShowTooltip()
        {
            TooltipsService.Get<SimpleStorageGoodSlotTooltip>()
                .Show(RectTransform, good);
        }

        void EditorSetUp()
        {
            EnsureComponent(slot, out slot);
            EnsureComponent(toggle, out toggle);
            EnsureComponent(button, out button);
            EnsureComponent(limitMarker, out limitMarker, "LimitMarker");
        }
    }
}
