/*
 * Seal tooltip used for this variant. It shows only the seal's name, its difficulty and the
 * minimum fragments needed to start. It has no description, rewards, cycle consequence or
 * completion marker.
 */
using Rendania.Model;
using TMPro;
using UnityEngine;

namespace Rendania.WorldMap.UI
{
    public class WorldFieldIronmanSealTooltip : Tooltip, IWorldObject
    {
        [SerializeField] private TMP_Text nameText;
        [SerializeField] private TMP_Text diffText;
        [SerializeField] private TMP_Text fragmentsText;

        private WorldSealModel seal;

        public void Show(RectTransform target, WorldSealModel seal, TooltipSettings settings)
        {
            this.seal = seal;

            SetUpTexts();
            AnimateShow(target, settings);
        }

        /// <summary>
        /// The difficulty line uses the same localization key as the full seal tooltip.
        /// </summary>
        private void SetUpTexts()
        {
            nameText.text = seal.displayName.Text;
            diffText.text = GetText("WorldUI_FieldTooltip_Seal_Diff", seal.difficulty.GetDisplayName());
            fragmentsText.text = GetMinFragmentsText();
        }

        /// <summary>
        /// Produces the minimum fragment count, the localized fragments word and an inline
        /// TextMeshPro sprite tag.
        /// </summary>
        public string GetMinFragmentsText() => $"{seal.minFragmentsToStart} {GetText(Texts.SealFragments)}  <sprite name=seal_fragments>";

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(nameText, out nameText, "Content/Header/Name");
            this.EnsureComponent(diffText, out diffText, "Content/Requirements/Diff");
            this.EnsureComponent(fragmentsText, out fragmentsText, "Content/Requirements/Fragments");
        }
    }
}
