/*
 * Contract for an analytics sink that sends a named event with no parameters, one or two
 * name-value pairs, or a dictionary of them; it can be flushed on demand and disposed.
 */
using System;
using System.Collections.Generic;

namespace Rendania.Services.Analytics {
  public interface IAnalyticsSender : IDisposable {
    void ForceFlush();
    void SendEvent(string eventName);
    void SendEvent(string eventName, string paramName, object paramValue);
    void SendEvent(string eventName, string paramName1, object paramValue1, string paramName2, object paramValue2);
    void SendEvent(string eventName, Dictionary<string, object> parameters);
  }
}
