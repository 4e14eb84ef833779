/*
 * Analytics sender that only writes events to the log, tagged [ANL], and only when logEvents is
 * set. Nothing is buffered, so ForceFlush and Dispose do nothing.
 */
using System;
using System.Collections.Generic;

namespace Rendania.Services.Analytics
{
    public class DebugSender : IAnalyticsSender
    {
        readonly bool logEvents;


        public DebugSender(bool logEvents)
        {
            this.logEvents = logEvents;
        }


        public void SendEvent(string eventName)
        {
            if (!logEvents) return;
            
            Log.Info($"[ANL] {eventName}");
        }


        public void SendEvent(string eventName, string paramName, object paramValue)
        {
            // Single and paired parameters are wrapped in a new dictionary and logged through the
            // dictionary overload.
            SendEvent(eventName, new() { { paramName, paramValue } });
        }


        public void SendEvent(string eventName, string paramName1, object paramValue1, string paramName2, object paramValue2)
        {
            SendEvent(eventName, new() { { paramName1, paramValue1 }, { paramName2, paramValue2 } });
        }


        public void SendEvent(string eventName, Dictionary<string, object> parameters)
        {
            if (!logEvents) return;

            // string.Join prints each key/value pair as [key, value], one pair per line.
            Log.Info($"[ANL] {eventName} {string.Join(Environment.NewLine, parameters)}");
        }
        
        
        public void ForceFlush() {}
        
        public void Dispose()
        {}
    }
}
