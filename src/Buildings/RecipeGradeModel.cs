/*
 * Asset describing a recipe grade: its icons, description, order and level.
 */
using Rendania.Model;
using UnityEngine;

namespace Rendania.Buildings
{
    [CreateAssetMenu(menuName = "Rendania/Recipe/Recipe Grade")]
    public class RecipeGradeModel : SO, IPreviewableModel
    {
        public Sprite icon;
        public Sprite textIcon;
        public Sprite frameIcon;
        public LocaText description;
        public int order;
        public int level;

        Sprite IPreviewableModel.Icon => icon;

        public string GetTMPIcon()
        {
            // Builds a TextMeshPro sprite tag from the lower-cased name. For example, a grade
            // named Grade2 gives <sprite name=grade2>.
            return $"<sprite name={Name.ToLowerInvariant()}>";
        }
    }
}
