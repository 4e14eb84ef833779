/*
 * Wiki topic asset whose visibility depends on its own flags and on the device. Its text comes
 * either from static localized content or from a DynamicText source.
 */
using UnityEngine;
using UnityEngine.Video;

namespace Rendania.Model.Configs
{
    [CreateAssetMenu(menuName = "Rendania/Wiki/Topic")]
    public class WikiTopic : SO
    {
        [SerializeField] private int order;
        [SerializeField] private bool active = true;
        [SerializeField] private bool activeOnHandheld = true;

        [AllowedNull] public VideoClip video;
        [AllowedNull] public Sprite image;
        
        public LocaText label;
        public bool hasDynamicText;
        [SerializeField] private LocaText content;

        [AllowedNull] [SerializeField] private DynamicText dynamicText;
        
        public int Order => order;
        public bool IsActive => ShouldBeActive();
        /// <summary>
        /// dynamicText may be null, so hasDynamicText must be set only when dynamicText is
        /// assigned.
        /// </summary>
        public string Text => !hasDynamicText ? content.Text : dynamicText.GetDynamicText();
        
        private bool ShouldBeActive()
        {
            if(!active) return false;
            
            // On a handheld device, a topic with activeOnHandheld off stays hidden even when
            // active is on.
            if(PlatformService.IsHandheldDevice() && !activeOnHandheld) return false;
            
            return true;
        }
    }
}
