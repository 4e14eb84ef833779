/*
 * Holds published news newest first in a reactive list and pushes the whole list to subscribers of
 * News after every change. Publishing also plays the sound for the given severity.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Rendania.Model;
using Rendania.Services.Monitors;
using UniRx;
using UnityEngine;

namespace Rendania.Services {
    public class NewsService : GameService, INewsService {

        public IObservable<List<News>> News => currentNews;

        private ReactiveProperty<List<News>> currentNews = new(new List<News>());

        public void PublishNews(string content, AlertSeverity severity = AlertSeverity.Info, Sprite icon = null, IBroadcaster broadcaster = null)
            => PublishNews(content, null, severity, icon, broadcaster);

        public void PublishNews(string content, string description, AlertSeverity severity = AlertSeverity.Info, Sprite icon = null, IBroadcaster broadcaster = null) {
            currentNews.Value.Insert(0, CreateNews(content, description, icon, broadcaster));
            // The list is changed in place, so the property keeps the same reference. A forced
            // notify is needed because ReactiveProperty skips setting an equal value.
            currentNews.SetValueAndForceNotify(currentNews.Value);
            PlaySound(severity);
        }

        public void RemoveNews(News news) {
            // If the item isn't in the list, nothing is removed, but subscribers are still
            // notified.
            currentNews.Value.Remove(news);
            currentNews.SetValueAndForceNotify(currentNews.Value);
        }

        /// <summary>
        /// Each item records the unscaled time from GameTimeService at publication.
        /// </summary>
        private News CreateNews(string content, string description, Sprite icon, IBroadcaster broadcaster)
            => new News(content, description, Serviceable.GameTimeService.UnscaledTime, icon, broadcaster);

        private void PlaySound(AlertSeverity severity)
            => Serviceable.SoundsManager.PlaySoundEffect(Serviceable.Sounds.GetSoundForAlert(severity));
    }
}
