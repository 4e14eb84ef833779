/*
 * Stores one localized text per store platform and returns the text for a given platform.
 */
using UnityEngine;

namespace Rendania.Model.Configs
{
    [System.Serializable]
    public class PlatformLocaText
    {
        [SerializeField] LocaText steam;
        [SerializeField] LocaText gog;
        [SerializeField] LocaText epic;
        [SerializeField] LocaText ms;

        /// <summary>
        /// Reads Text from the LocaText that matches the platform.
        /// </summary>
        public string GetTextFor(BuildPlatform platform)
        {
            switch (platform)
            {
                case BuildPlatform.Steam:
                    return steam.Text;
                case BuildPlatform.GOG:
                    return gog.Text;
                case BuildPlatform.Epic:
                    return epic.Text;
                case BuildPlatform.Microsoft:
                    return ms.Text;
            }

            // Any platform not matched above falls back to the Epic text instead of throwing.
            return epic.Text;
        }
    }
}
