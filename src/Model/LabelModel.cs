/*
 * An asset holding a localized name, which is also its string form.
 */
using UnityEngine;

namespace Rendania.Model
{
    [CreateAssetMenu (menuName = "Rendania/Label")]
    public class LabelModel : SO
    {
        public LocaText displayName;

        public override string ToString ()
        {
            return displayName.Text;
        }
    }
}
