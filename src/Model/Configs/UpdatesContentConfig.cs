/*
 * Asset listing update entries. Each entry has a localized name and description, an optional
 * image, an ftuePriority flag, a version string and one store link per platform, chosen by GetUrl.
 */
using UnityEngine;

namespace Rendania.Model.Configs
{
    [CreateAssetMenu(menuName = "Rendania/Standalone Configs/Updates")]
    public class UpdatesContentConfig : SO
    {
        public UpdateContent[] updates;
    }
    
    [System.Serializable]
    public class UpdateContent
    {
        public LocaText displayName;
        public LocaText description;

        [AllowedNull] public Sprite image;
        
        public bool ftuePriority;

        public string version;
        [SerializeField] private string steamUrl;
        [SerializeField] private string gogUrl;
        [SerializeField] private string epicUrl;
        [SerializeField] private string msUrl;
        
        /// <summary>
        /// GOG, Epic and Microsoft each get their own link; any other platform, Steam included,
        /// gets steamUrl.
        /// </summary>
        public string GetUrl(BuildPlatform platform)
        {
            switch (platform)
            {
                case BuildPlatform.GOG:
                    return gogUrl;
                case BuildPlatform.Epic:
                    return epicUrl;
                case BuildPlatform.Microsoft:
                    return msUrl;
                default:
                    return steamUrl;
            }
        }

        /// <summary>
        /// Overwrites msUrl with epicUrl, so afterwards Microsoft and Epic return the same link.
        /// </summary>
        public void Fix()
        {
            msUrl = epicUrl;
        }
    }
}
