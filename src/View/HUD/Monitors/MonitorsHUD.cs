/*
 * Lays out the monitors HUD with one pooled slot per undismissed alert and one per news item, each
 * list refilled from its own reactive stream. After either refill it moves the news block after
 * the alerts, toggles the header and resizes the header shadow to the number of visible rows,
 * capped by the mask height. Because both handlers run the same sort and header steps, an update
 * from either stream alone keeps the layout consistent.
 */
using Rendania.Services.Monitors;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using Rendania.Model;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using Rendania.Services;
using UniRx;

namespace Rendania.View.HUD.Monitors
{
    public class MonitorsHUD : GameMB
    {
        [SerializeField] private GameObject header = default;
        [SerializeField] private List<MonitorsHUDSlot> slots = new List<MonitorsHUDSlot>();
        [SerializeField] private List<MonitorsHUDNewsSlot> newsSlots = new List<MonitorsHUDNewsSlot>();
        [SerializeField] private SimpleLayoutsElement newsContent = default;
        [SerializeField] private VerticalLayout alertsLayout = default;
        [SerializeField] private VerticalLayout newsLayout = default;
        [SerializeField] private RectTransform background = default;
        [SerializeField] private RectTransform mask = default;

        private void Start()
        {
            // AddTo ties each subscription to this component, so UniRx disposes it when the object
            // is destroyed.
            MonitorsService.Alerts.Subscribe(UpdateAlerts).AddTo(this);
            NewsService.News.Subscribe(UpdateNews).AddTo(this);
        }
        private void UpdateAlerts(List<MonitorAlert> alerts)
        {
            // Counts only shown alerts, so dismissed ones leave no gaps. With three alerts and the
            // middle one dismissed, slots 0 and 1 are used and HideRest starts at index 2.
            var slot = 0;
            foreach (var alert in alerts)
            {
                if (!alert.dismissed)
                    this.GetOrCreate(slots, slot++).Show(alert);
            }

            this.HideRest(slots, slot);

            SortNews();
            AdjustHeader();

            alertsLayout.Rebuild(slots, newsContent);
        }

        private void UpdateNews(List<News> currentNews)
        {
            var slot = 0;
            foreach (var news in currentNews)
            {
                this.GetOrCreate(newsSlots, slot++).Show(news);
            }

            this.HideRest(newsSlots, slot);

            SortNews();
            AdjustHeader();

            newsLayout.Rebuild(newsSlots);
        }

        private void SortNews()
        {
            // Moving the news container to the last sibling keeps news below the alert slots,
            // whichever list changed.
            newsContent.transform.SetAsLastSibling();
        }

        private void AdjustHeader()
        {
            header.SetActive(
                newsSlots.Any(s => s.ActiveSelf)
                || slots.Any(s => s.ActiveSelf));

            if (header.activeSelf)
                background.SetHeight(GetShadowHeight());
        }

        private float GetShadowHeight()
        {
            // Takes the first alert slot's height times the active alert and news rows, plus one
            // spacing, capped at the mask. For example, 40 px, 3 rows and spacing 5 give 125.
            // First throws if slots is empty.
            return Mathf.Min(mask.rect.height,
                slots.First().RectTransform.rect.height * CountActiveSlots() + alertsLayout.GetSpacing()
                );
        }

        private float CountActiveSlots()
        {
            return slots.Count(s => s.ActiveSelf) + newsSlots.Count(s => s.ActiveSelf);
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(header, out header, "Header");
            this.EnsureComponent(newsContent, out newsContent, "Content/NewsContent");
            this.EnsureComponent(alertsLayout, out alertsLayout, "Content");
            this.EnsureComponent(newsLayout, out newsLayout, "Content/NewsContent");
            this.EnsureComponent(mask, out mask, "Content");
            this.EnsureComponent(background, out background, "Header/Shadow");
            this.EnsureArray(slots, out slots);
            this.EnsureArray(newsSlots, out newsSlots);
        }
    }
}
