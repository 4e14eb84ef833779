/*
 * A wiki slot for a basic topic. It has no icon, is always unlocked with unlock level 0, and on
 * click hands itself to the callback given in SetUp, which the panel uses to pick it.
 */
using System;
using Rendania.Model.Configs;
using UnityEngine;

namespace Rendania.View.UI.Wiki
{
    public class WikiBasicSlot : WikiSlot
    {
        public WikiTopic Topic => topic;
        
        private WikiTopic topic;
        private Action<WikiBasicSlot> callback;
        
        // --

        public void SetUp(WikiTopic topic, Action<WikiBasicSlot> callback)
        {
            this.topic = topic;
            this.callback = callback;
            
            SetActive(true);            
            SetUpText(topic.label.Text);
            SetUpSlot();
			SetAsLast();
        }

        protected override Sprite GetIcon() => null;

        protected override bool IsUnlocked() => true;
        
        protected override void OnClick() => callback(this);
        
        protected override int GetUnlockLevel() => 0;
    }
}
