/*
 * Adapts two callbacks to IBroadcaster: Focus runs the first and Dismiss the optional second, and
 * either call does nothing when its callback is null.
 */
using System;
using Rendania.Services;
using Rendania.View.HUD;
using Rendania.WorldMap;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


namespace Rendania {
    public class RemoteBroadcaster : IBroadcaster {
        public RemoteBroadcaster(Action onFocus, Action onDismiss = null) {
            this.onFocus = onFocus;
            this.onDismiss = onDismiss;
        }
        
        public void Focus() {
            onFocus?.Invoke();
        }

        public void Dismiss() {
            onDismiss?.Invoke();
        }

        private readonly Action onFocus;
        private readonly Action onDismiss;
    }
}
