/*
 * Unity asset, created from the asset menu, that describes a building tag: its worker slot icon
 * position and animation, icon, tooltip and visibility.
 */
using Rendania.Model;
using UnityEngine;

namespace Rendania.Buildings
{
    [CreateAssetMenu(menuName = "Rendania/Building Tag")]
    public class BuildingTagModel : SO
    {
        public BuildingTagIconPosition workerSlotPositon;
        public string workerSlotAnim = "Pulsate";
        public Sprite icon;
        public LocaText tooltip;
        public bool visible = true;
    }
}
