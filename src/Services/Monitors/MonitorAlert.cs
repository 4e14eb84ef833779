/*
 * Data for one alert: texts, icon, severity for ordering and sound, click and dynamic-description
 * callbacks, and dismissal and timing state.
 */
using System;
using UnityEngine;

namespace Rendania.Services.Monitors {
	public class MonitorAlert {
		public string text;
		public string description;
		public bool dismissed;
		public bool canBeDismissed;
		public float showTime;
		public float lastBlinkStartTime;
		public Sprite icon;
		public Action<MonitorAlert> clickCallback;
		public Func<MonitorAlert, string> dynamicDescriptionCallback;
		public AlertSeverity severity;
	}
}
