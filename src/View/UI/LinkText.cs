/*
 * Opens links embedded in TMP text when clicked, translating short link IDs into addresses from
 * the platform settings. The clicked link is found from the last pointer screen position rather
 * than from the event data.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rendania.View.UI
{
    public class LinkText : MB, IPointerClickHandler
    {
        [SerializeField] private TMP_Text text;
        [SerializeField] private bool isOverlayCanvas;

        public void OnPointerClick(PointerEventData eventData)
        {
            // FindIntersectingLink returns -1 when the pointer is over no link, and then nothing
            // is opened.
            var linkIndex = TMP_TextUtilities.FindIntersectingLink(text, InputService.PointerLastScreenPosition.Value, GetCamera());
            if (linkIndex != -1)
            { 
                TMP_LinkInfo linkInfo = text.textInfo.linkInfo[linkIndex];
                Application.OpenURL(GetLinkFrom(linkInfo.GetLinkID()));
            }
        }

        /// <summary>
        /// TMP expects a null camera for a screen space overlay canvas; otherwise the overlay
        /// camera from the blackboard is used.
        /// </summary>
        private Camera GetCamera() => isOverlayCanvas ? null : BlackboardService.OverlayCamera.Value;

        /// <summary>
        /// Known IDs map to configured links; any other ID is returned unchanged, so a link tag can
        /// carry a full URL directly.
        /// </summary>
        private string GetLinkFrom(string value)
        {
            switch (value)
            {
                case "discord":
                    return Settings.platformsConfig.discordLink;
                case "feedback":
                    return Settings.platformsConfig.feedbackLink;
                case "roadmap":
                    return Settings.platformsConfig.roadmapLink;
                case "helpdesk":
                    return Settings.platformsConfig.helpdeskLink;
                case "validation":
                    return Settings.platformsConfig.GetValidationLink();
                case "experimental":
                    return Settings.platformsConfig.experimentalLink;
                default:
                    return value;
            }
        }

        private void OpenUrl(string url)
        {
            Application.OpenURL(url);
        }

        private void Reset()
        {
            this.EnsureComponent(text, out text);
        }
    }
}
