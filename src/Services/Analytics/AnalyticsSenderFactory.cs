/*
 * Picks the analytics sender: a KinesisSender unless useDebug is set, otherwise a DebugSender;
 * logEvents affects only the DebugSender.
 */
using Rendania.Model.Enums;
using UnityEngine;

namespace Rendania.Services.Analytics
{
    public static class AnalyticsSenderFactory
    {
        public static IAnalyticsSender CreateSender(bool useDebug, bool logEvents)
        {
            if (!useDebug) return new KinesisSender();
            return new DebugSender(logEvents);
        }
    }
}
