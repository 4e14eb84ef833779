/*
 * Stores per-platform identifiers, wishlist targets and external links as one asset, and picks the
 * validation link that matches the platform the build targets.
 */
using UnityEngine;

namespace Rendania.Model.Configs
{
    [CreateAssetMenu(menuName = "Rendania/Configs/Platforms")]
    public class PlatformsConfig : SO
    {
        [Header("Epic")]
        public string EpicProductId;
        public string EpicSandboxId;
        public string EpicDeploymentId;
        public string EpicClientId;
        public string EpicClientSecret;
        [Header("GOG")]
        public string GOGClientId;
        public string GOGClientSecret;
        public string GOGDemoClientId;
        public string GOGDemoClientSecret;
        [Header("MS")]
        public string MicrosoftSCID = "00000000-0000-0000-0000-000000000000";
        public uint Microsoft100PercentAchievementProgress = 100;
        [Header("Wishlists")]
        public string EpicWishlistURL;
        public string GOGWishlistURL;
        public int SteamWishlistAppId;

        [Header("External Links")]
        public string discordLink = "";
        public string feedbackLink = "";
        public string roadmapLink = "";
        public string helpdeskLink = "";
        public string experimentalLink = "";

        [Header("External Validation Links")]
        public string steamValidationLink = "";
        public string epicValidationLink = "";
        public string gogValidationLink = "";
        public string msValidationLink = "";

        /// <summary>
        /// Chooses by Controller.Build.platform. GOG, Epic and Microsoft each get their own field;
        /// any other platform value, Steam included, falls to the default branch and gets
        /// steamValidationLink. An empty field is returned as is, with no fallback to another
        /// platform's link.
        /// </summary>
        public string GetValidationLink()
        {
            switch (Controller.Build.platform)
            {
                case BuildPlatform.GOG:
                    return gogValidationLink;
                case BuildPlatform.Epic:
                    return epicValidationLink;
                case BuildPlatform.Microsoft:
                    return msValidationLink;
                default:
                    return steamValidationLink;
            }
        }
    }
}
