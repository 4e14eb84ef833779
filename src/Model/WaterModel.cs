/*
 * ScriptableObject asset for a water type: its good, texts, color, extractor material, icons and
 * pane sounds. Helpers turn it into a one-unit Good or a sprite-prefixed display name.
 */
using Rendania.Model.Sound;
using UnityEngine;

namespace Rendania.Model
{
    [CreateAssetMenu(menuName = "Rendania/Water Type")]
    public class WaterModel : SO
    {
        public GoodModel good;
        public LocaText displayName;
        public LocaText description;
        public int order;
        public Color color;
        public Material extractorMaterial;
        public Sprite roundIcon;

        [Header("Sounds")]
        public SoundRef springPaneLoop;
        public SoundRef extractorPaneLoop;

        public Sprite Icon => good.icon;

        public Good ToGood()
        {
            // Always a single unit of the water's good.
            return new Good(good.Name, 1);
        }

        public string GetNameWithIcon()
        {
            // The sprite tag uses the good name in lower case, so a good named "Brine" gives
            // <sprite name="brine"> followed by the localized name.
            return "<sprite name=\"" + good.Name.ToLowerInvariant() + "\"> " + displayName.Text;
        }
    }
}
