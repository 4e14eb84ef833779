/*
 * Asset holding the icon, name and dialogue text shown for the NPC in the cornerstones view.
 */
using UnityEngine;

namespace Rendania.Model.ViewsConfigurations
{
    [CreateAssetMenu(menuName = "Rendania/Views Configurations/Cornerstones")]
    public class CornerstonesViewConfiguration : SO
    {
        public Sprite npcIcon;
        public LocaText npcName;
        public LocaText npcDialogue;
    }
}
