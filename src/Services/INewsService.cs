/*
 * Publishes and removes news items, and exposes the whole list as an observable. PublishNews can
 * add a description. Severity defaults to Info, and icon and broadcaster default to null.
 */
using System.Collections.Generic;
using Rendania.Model;
using UnityEngine;
using System;
using Rendania.Services.Monitors;

namespace Rendania.Services
{
    public interface INewsService : IGameService, IService
    {
        IObservable<List<News>> News { get; }

        void PublishNews(string content, AlertSeverity severity = AlertSeverity.Info,
            Sprite icon = null, IBroadcaster broadcaster = null);

        void PublishNews(string content, string description, AlertSeverity severity = AlertSeverity.Info,
            Sprite icon = null, IBroadcaster broadcaster = null);

        void RemoveNews(News news);
    }
}
