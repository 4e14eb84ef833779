/*
 * Lets the player collect pending modifier rewards through the pick popup. Once the map is ready,
 * pending rewards open the popup after a short delay, and the blackboard request from the button
 * opens it at any time. Each pick spends one charge, applies the effect and publishes it. The
 * popup then reopens without animation while charges remain, and closes otherwise.
 */
using Cysharp.Threading.Tasks;
using Rendania.Model.Meta;
using UniRx;
using UnityEngine;

namespace Rendania.View.World.HUD {

    public class ModifiersRewardsPopup : WorldMB {
        [SerializeField] CycleEffectsPickPopup popup;

        [Header("Settings")]
        [SerializeField] float showDealy = 1;

        void Start() {
            PrepareForEvents();
            CallWhenMapReady(SetUp);
        }

        void PrepareForEvents() {
            WorldBlackboardService
                .ModifiersRewardsPopupRequested
                .Subscribe(_ => ModifiersRewardsPopupRequested())
                .AddTo(this);
        }

        void SetUp() {
            if (!HasAnyRewardsToCollect())
                return;

            WaitAndShow().Forget();
        }

        async UniTaskVoid WaitAndShow() {
            await Tasks.DelaySec(showDealy, GetDestroyToken(), true);
            ModifiersRewardsPopupRequested();
        }

        void ModifiersRewardsPopupRequested() {
            ShowPickPopup(animateShow: true);
        }

        void ShowPickPopup(bool animateShow) {
            // Each time the popup opens it offers the same configured reward list.
            popup.Show(MB.Settings.worldConfig.negativeModifiersRewards,
                OnEffectPicked, animateShow);
        }

        bool HasAnyRewardsToCollect() {
            return WorldMB.WorldStateService.Cycle.modifierRewardsToCollect > 0;
        }

        void OnEffectPicked(CycleEffectModel cycleEffect) {
            // The charge is spent before Continiue checks the count. With two pending, the first
            // pick leaves one and reopens the popup, and the second leaves zero and closes it.
            RemoveCharge();
            Apply(cycleEffect);
            DispatchEvent(cycleEffect);
            Continiue();
        }

        private static void RemoveCharge() {
            WorldStateService.Cycle.modifierRewardsToCollect--;
        }

        private static void Apply(CycleEffectModel cycleEffect) {
            cycleEffect.Apply();
        }

        private void DispatchEvent(CycleEffectModel cycleEffect) {
            WorldBlackboardService.OnModifierRewardPicked.OnNext(cycleEffect);
        }

        private void Continiue() {
            if (HasAnyRewardsToCollect()) {
                popup.Hide();
                ShowPickPopup(animateShow: false);
                return;
            }

            popup.Hide();
        }

        #region Editor

        void EditorSetUp() {
            this.EnsureComponent(popup, out popup);
        }

        #endregion
    }
}
