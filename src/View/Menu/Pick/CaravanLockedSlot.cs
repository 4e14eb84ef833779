/*
 * Placeholder for a caravan place that cannot be chosen. Clicking only plays the failed-click
 * sound, and SetUp moves it last and shows it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.Menu.Pick
{
    public class CaravanLockedSlot : WorldMB
    {
        [SerializeField] Button button;

        void Start()
        {
            button.AddCallback(PlayFailedClickSound);
        }

        public void SetUp()
        {
            SetAsLast();
            SetActive(true);
        }

        void EditorSetUp() => this.EnsureComponent(ref button);
    }
}
