/*
 * Summary tooltip for a villager's resolve. It shows the colored total impact, plus separate sums
 * of the positive and negative effect values stored in the villager's state. Show stores the
 * villager, computes all three texts once and animates next to the target. The texts do not update
 * while the tooltip stays open.
 */
using Rendania.Services;
using TMPro;
using System.Linq;
using UnityEngine;


namespace Rendania.Characters.Villagers
{
    public class ResolveTooltip : Tooltip
    {
        [SerializeField] TMP_Text sumCounter;
        [SerializeField] TMP_Text positiveCounter;
        [SerializeField] TMP_Text negativeCounter;

        private Villager villager;


        public void Show(RectTransform target, Villager villager)
        {
            this.villager = villager;
            SetUpTexts();
            AnimateShow(target);
        }


        void SetUpTexts()
        {
            sumCounter.text = RichTextService.GetColoredCounter(villager.GetResolveImpact());
            positiveCounter.text = RichTextService.GetFormatedCounter(GetPositiveSum());
            negativeCounter.text = RichTextService.GetFormatedCounter(GetNegativeSum());
        }


        /// <summary>
        /// Only values above zero count here. For effects +3, -2 and +1 this gives 4, and the
        /// negative sum below gives -2. An empty effect dictionary gives 0 for both.
        /// </summary>
        private int GetPositiveSum() => villager.state.resolveEffects.Values.Sum(e => e.Resolve > 0 ? e.Resolve : 0);


        private int GetNegativeSum() => villager.state.resolveEffects.Values.Sum(e => e.Resolve < 0 ? e.Resolve : 0);


        protected override void EditorSetUp()
        {
            base.EditorSetUp();

            EnsureComponent(sumCounter, out sumCounter, "Sum/Counter");
            EnsureComponent(positiveCounter, out positiveCounter, "PositiveTotal/Counter");
            EnsureComponent(negativeCounter, out negativeCounter, "NegativeTotal/Counter");
        }
    }
}
