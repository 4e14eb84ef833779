/*
 * Plain data for one news item: content, description, show time, icon and broadcaster, all set by
 * the constructor.
 */
using System;
using UnityEngine;

namespace Rendania.Model {

	[Serializable]
	public class News {
		public string content;
		public string description;
		public float showTime;
		public Sprite icon;
		public IBroadcaster broadcaster;

		public News(string content, string description, float showTime, Sprite icon, IBroadcaster broadcaster) {
			this.content = content;
			this.description = description;
			this.showTime = showTime;
			this.icon = icon;
			this.broadcaster = broadcaster;
		}
	}
}
