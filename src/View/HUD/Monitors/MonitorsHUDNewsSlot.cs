/*
 * News row in the monitors HUD. Show stores the news and runs the base setup. Clicking focuses the
 * news item's broadcaster, and dismissing notifies the broadcaster before removing the item from
 * NewsService. During any tutorial the row also dismisses itself once a configured time has passed
 * since the news appeared.
 */
using Rendania.Model;
using UnityEngine;
using Rendania.Services.Monitors;

namespace Rendania.View.HUD.Monitors
{
    public class MonitorsHUDNewsSlot : BaseAlertHUDSlot
    {
        private News news;

        protected override void Start()
        {
            base.Start();

            CallWhenGameReady(PrepareForTutorial);
        }

        private void PrepareForTutorial()
        {
            if (!IsAnyTutorial())
                return;

            SetUpUpdate(CheckForAutoDismiss, true);
        }

        public void Show(News news)
        {
            this.news = news;
            SetUp();
        }

        protected override string GetText() => news.content;

        protected override string GetDescription() => news.description;

        protected override Sprite GetIcon() => news.icon;

        protected override bool CanBeDismissed() => true;

        protected override float GetShowTime() => news.showTime;

        protected override void OnClick()
        {
            ModeService.MonitorAlertClicked();
            news.broadcaster?.Focus();
        }

        protected override void Dismiss()
        {
            news.broadcaster?.Dismiss();
            NewsService.RemoveNews(news);
        }

        private void CheckForAutoDismiss()
        {
            // The per-frame check is registered at game-ready, which can be before Show has
            // assigned any news.
            if (news == null)
                return;

            // Example: with the news shown at 30 and dismissNewsInTutorialAfter at 10, the first
            // update after 40 dismisses it.
            if (GameTimeService.UnscaledTime
                > news.showTime + Settings.monitorsConfig.dismissNewsInTutorialAfter)
                Dismiss();
        }
    }
}
