/*
 * Works out the integer corner at which a glade of given size sits when placed against a parent
 * rectangle in a given direction.
 */
using UnityEngine;

namespace Rendania.Controller.Generator
{
    public class GladePositionCalculator
    {
        public Vector2Int GetPosition(GladeModel glade, RectInt parent, Vector2 dir, Vector2 offset)
        {
            Vector2 parentPos = parent.center;
            Vector2 parentSize = new Vector2(parent.width / 2f, parent.height / 2f);
            Vector2 childSize = new Vector2(glade.Width / 2f, glade.Height / 2f);
            // Moves from the parent centre by both half-sizes along the direction, then subtracts
            // the child half-size to get its corner. Sizes multiply component-wise: a 10x10 parent
            // at (0,0), a 4x4 glade and dir (1,0) give (5,5)+(5,0)+(2,0)-(2,2) = (10,3), flush
            // against the right edge and centred vertically.
            Vector2 result = parentPos + parentSize * dir.normalized + childSize * dir.normalized + offset - childSize;
            return new Vector2Int(Mathf.RoundToInt(result.x), Mathf.RoundToInt(result.y));
        }
    }
}
