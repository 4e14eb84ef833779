/*
 * A label that groups goods, with sort order, icon, color, description and a flag for showing it
 * on the HUD.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Model
{
    [CreateAssetMenu (menuName = "Rendania/Good Category")]
    public class GoodCategoryModel : LabelModel, IPreviewableModel
    {
        public int order;
        public Sprite icon;
        public Color color;
        public LocaText description;
        public bool showOnHUD = true;

        Sprite IPreviewableModel.Icon => icon;
    }
}
