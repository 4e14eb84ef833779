/*
 * Search bar over good models that supplies each good's display name and full description to the
 * base bar.
 */
using Rendania.Model;
using Rendania.WorldMap.UI.CustomGames;

namespace Rendania.WorldMap.UI.CustomGames
{
    public class GoodsSearchBar : BaseSearchBar<GoodModel>
    {
        protected override string GetDisplayName(GoodModel good) => good.displayName.Text;

        protected override string GetDescription(GoodModel good) => good.Description;
    }
}
