/*
 * Button that opens the reputation rewards popup and shows how many picks are waiting, counting
 * collectable rewards plus wildcard picks left. It refreshes when either count changes,
 * subscribing only once the game is ready. It plays a sound when reputation passes a new whole
 * point. A debug input can also open the popup.
 */
using UnityEngine.UI;
using UnityEngine;
using TMPro;
using UniRx;

namespace Rendania.View.HUD.Reputation
{
    public class ReputationRewardButton : GameMB
    {
        [SerializeField] private GameObject content = default;
        [SerializeField] private TMP_Text counter = default;
        [SerializeField] private Button button = default;

        private int lastPoint;

        private void Start()
        {
            StartButton();
            CallWhenGameReady(Subscribe);
            SetUpDebugUpdate(DebugUpdate);
        }

        private void StartButton()
        {
            button.AddCallback(OnClick);
        }

        private void Subscribe()
        {
            EffectsService.WildcardPicksChanged.Subscribe(RefreshButton).AddTo(this);
            ReputationRewardsService.RewardsToCollect.Subscribe(RefreshButton).AddTo(this);
            ReputationService.Reputation.Subscribe(OnReputationChanged).AddTo(this);
        }

        private void OnClick()
        {
            ReputationRewardsService.RequestPopup();
        }

        private void DebugUpdate()
        {
            if (InputService.WasTriggered(InputConfig.DevReputationButton, false))
                OnClick();
        }

        private void RefreshButton()
        {
            // Example: 2 rewards and 1 wildcard pick give 3, so the button shows and is clickable.
            UpdateCounter(ReputationRewardsService.RewardsToCollect.Value + EffectsService.GetWildcardPicksLeft());
        }

        private void UpdateCounter(int amount)
        {
            content.SetActive(amount > 0);
            counter.text = GetCounterText(amount);
            button.interactable = amount > 0;
        }

        private string GetCounterText(int amount)
        {
            // Any wildcard pick replaces the number with an asterisk.
            if (AnyWildcards())
                return "*";

            return amount.ToString();
        }

        private bool AnyWildcards()
        {
            return EffectsService.GetWildcardPicksLeft() > 0;
        }

        private void OnReputationChanged(float reputation)
        {
            // lastPoint only rises, so the sound plays once per new whole point. Going from 0.8 to
            // 1.2 plays it, but falling to 0.9 and then climbing back to 1.3 does not.
            if ((int)reputation <= lastPoint)
                return;

            SoundsManager.PlaySoundEffect(Sounds.ReputationGained);
            lastPoint = (int)reputation;
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(button, out button);
            this.EnsureComponent(content, out content, "Content");
            this.EnsureComponent(counter, out counter, "Content/Counter");
        }
    }
}
