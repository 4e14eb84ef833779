/*
 * Shared base for the analytics classes. It holds the one IAnalyticsSender given at construction
 * and exposes each SendEvent overload to subclasses as a direct pass-through. It also exposes the
 * analytics config from Settings.
 */
using Rendania.Model;
using Rendania.Model.Configs;
using System.Collections.Generic;

namespace Rendania.Services.Analytics
{
    public class BaseAnalytics : Serviceable
    {
        readonly IAnalyticsSender sender;

        protected AnalyticsConfig Config => Settings.analyticsConfig;


        /// <summary>
        /// Protected, so only subclasses construct it, and each one passes the sender that all its
        /// events go to.
        /// </summary>
        protected BaseAnalytics(IAnalyticsSender sender)
        {
            this.sender = sender;
        }


        protected void SendEvent(string eventName)
        {
            sender.SendEvent(eventName);
        }


        protected void SendEvent(string eventName, Dictionary<string, object> parameters)
        {
            sender.SendEvent(eventName, parameters);
        }


        protected void SendEvent(string eventName, string paramName, object paramValue)
        {
            sender.SendEvent(eventName, paramName, paramValue);
        }


        protected void SendEvent(string eventName, string paramName1, object paramValue1, string paramName2, object paramValue2)
        {
            sender.SendEvent(eventName, paramName1, paramValue1, paramName2, paramValue2);
        }
    }
}
