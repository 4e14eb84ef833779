/*
 * Tier asset shared by decorations, supplying a colour, icon, sort order and a reference cost per
 * unit of decoration score.
 */
using Cysharp.Threading.Tasks;
using Rendania.Model;
using System.Linq;
using UnityEngine;

namespace Rendania.Buildings
{
    [CreateAssetMenu(menuName = "Building/Decoration Tier")]

    public class DecorationTier : LabelModel, IPreviewableModel
    {
        [SerializeField] private Sprite icon = default;
        [SerializeField] private int order = default;

        public Color color;
        public GoodRef[] referenceCost;

        public Sprite Icon => icon;
        public int Order => order;


        /// <summary>
        /// For every tiered decoration of this tier in the editor settings, required goods are set
        /// to the reference cost times the current score, and only then is the score replaced by
        /// the model's area, size.x times size.y.
        /// </summary>
        private void SetCosts()
        {
            foreach (var bModel in Settings.LoadEditorSettings().Buildings)
            {
                if (bModel is DecorationModel model && model.hasDecorationTier && model.tier == this)
                {
                    model.requiredGoods = referenceCost.Select(r => new GoodRef { good = r.good, amount = r.amount * model.decorationScore }).ToArray();
                    model.decorationScore = model.size.x * model.size.y;
                    model.SetAsDirty();
                }
            }
        }
    }
}
