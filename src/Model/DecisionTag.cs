/*
 * Tags a decision with a localized name and an inline text icon used in rich text.
 */
using UnityEngine;

namespace Rendania.Model
{
    [CreateAssetMenu (menuName = "Rendania/Decision Tag")]
    public class DecisionTag : ModelTag
    {
        public Sprite icon;
        public string textIconTag;
        public LocaText displayName;

        /// <summary>
        /// Gives the localized name followed by the sprite tag, so a tag shows as its name with the
        /// icon after it.
        /// </summary>
        public override string ToString () => $"{displayName.Text} {GetTextIcon ()}";

        public string GetTextIcon () => $"<sprite name={textIconTag}>";
    }
}
