/*
 * Publishes the current list of monitor alerts as an observable and lets callers dismiss a single
 * alert.
 */
using System;
using Rendania.Services.Monitors;
using System.Collections.Generic;

namespace Rendania.Services
{
    public interface IMonitorsService : IService
    {
        IObservable<List<MonitorAlert>> Alerts { get; }
        
        void DismissAlert(MonitorAlert alert);
    }
}
