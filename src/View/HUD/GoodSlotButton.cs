/*
 * Wraps a GoodSlot in a Button that reports clicks back to the code that set it up. SetUpActive
 * and SetUpLocked both store the good and the callback and refresh the slot. They differ only in
 * that the locked case dims the icon and makes the button non-interactive. The click subscription
 * is made once in Start and is disposed together with this component.
 */
using Rendania.Model;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD
{
    public class GoodSlotButton : MB
    {
        [SerializeField]
        private GoodSlot slot;
        [SerializeField]
        private Button button;
        private Good good;
        private System.Action<GoodSlotButton> onClick;

        private void Start()
        {
            button.OnClickAsObservable()
                .Subscribe(_ => OnClick())
                .AddTo(this);
        }

        public void SetUpActive(Good good, System.Action<GoodSlotButton> onClick)
        {
            this.good = good;
            this.onClick = onClick;
            slot.SetUp(good);
            slot.SetDimmed(false);
            button.interactable = true;
        }

        public void SetUpLocked(Good good, System.Action<GoodSlotButton> onClick)
        {
            this.good = good;
            this.onClick = onClick;
            slot.SetUp(good);
            slot.SetDimmed(true);
            button.interactable = false;
        }

        private void OnClick()
        {
            // Passes this button back, so the receiver can read its good through GetGood.
            onClick(this);
        }

        public Good GetGood()
        {
            return good;
        }

        private void Reset()
        {
            this.EnsureComponent(ref slot);
            this.EnsureComponent(ref button);
        }
    }
}
