/*
 * Shows one running trade route. SetUp stores the RouteState, writes its price once and refreshes
 * the timer, progress bar and collect controls, and Unity's per-frame Update keeps refreshing them
 * from that state. Once TradeRoutesService reports the route collectable, the bar hides, the
 * collect button shows and the animator's ToCollect flag turns on. Clicking collects through the
 * service, plays the Collect trigger and deactivates the slot after animDuration, with IsAnimating
 * true in between. TryToCollect collects without the animation, and only when the slot is active,
 * has a state and can be collected.
 */
using Cysharp.Threading.Tasks;
using Rendania.Model;
using Rendania.Model.State;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rendania.View.HUD.TradeRoutes
{
    public class ActiveRouteSlot : GameMB, IPointerEnterHandler, IPointerExitHandler
    {
        [Header("Anim")] public float animDuration = 1f;
        [SerializeField] Button collectButton;
        [SerializeField] Slider progressBar;
        [SerializeField] TMPro.TMP_Text priceCounter;
        [SerializeField] TMPro.TMP_Text counter;
        [SerializeField] private Animator animator;

        public bool IsAnimating { get; private set; }

        private RouteState state;

        private void Start()
        {
            collectButton.onClick.AddListener(Collect);
        }


        public void SetUp(RouteState state)
        {
            this.state = state;
            SetUpPrice();
            // Calling the frame update here fills the texts and bar immediately, before the slot
            // becomes active.
            Update();
            SetActive(true);
        }

        private void SetUpPrice()
        {
            priceCounter.text = state.price.amount.ToString();
        }

        private void Update()
        {
            UpdateCounter();
            UpdateProgressBar();
            UpdateCollectContent();
        }

        private void UpdateCounter()
        {
            // Remaining time is the effect-adjusted travel time scaled by the share still to go;
            // 120 s at progress 0.25 shows 90 s.
            counter.text = RichTextService.GetMinSecTimer(
                EffectsService.GetTradeRoutesTravelTime(state.travelTime) * (1f - state.progress));
        }

        private void UpdateProgressBar()
        {
            progressBar.value = state.progress;
            // Hidden both when the route is collectable and when progress has reached 1, so a
            // finished route never shows a full bar.
            progressBar.SetActive(!CanCollect() && state.progress < 1f);
        }

        private void UpdateCollectContent()
        {
            var canCollect = CanCollect();
            collectButton.SetActive(canCollect);
            SwitchAnim(canCollect);
        }

        private void Collect()
        {
            AnimateCollect().Forget();
        }

        private bool CanCollect() => TradeRoutesService.CanCollect(state);

        public void TryToCollect()
        {
            if (ActiveInHierarchy && state != null && CanCollect())
            {
                TradeRoutesService.Collect(state);
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            GetTooltip()?.Show(RectTransform, state);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            GetTooltip()?.Hide(RectTransform);
        }

        private ActiveRouteSlotTooltip GetTooltip() => TooltipsService.Get<ActiveRouteSlotTooltip>();

        private async UniTaskVoid AnimateCollect()
        {
            // The service collect happens straight away; the wait afterwards only lets the Collect
            // animation play before the slot hides.
            IsAnimating = true;
            animator.SetTrigger("Collect");
            TradeRoutesService.Collect(state);

            await Tasks.DelaySec(animDuration, GetDestroyToken(), true);

            IsAnimating = false;
            SetActive(false);
        }

        private void SwitchAnim(bool toCollect)
        {
            animator.SetBool("ToCollect", toCollect);
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(animator, out animator, "Chest");
            this.EnsureComponent(collectButton, out collectButton, "Button");
            this.EnsureComponent(progressBar, out progressBar, "ProgressBar");
            this.EnsureComponent(priceCounter, out priceCounter, "PriceCounter/Text");
            this.EnsureComponent(counter, out counter, "ProgressBar/Label");
        }
    }
}
