/*
 * Shows one relic decision as a slot: its label, required goods, working effects, checkmark, click
 * button and tag tooltip. The panel calls SetUp with the decision's real index, and SetUp may run
 * every frame. Until the investigation starts, each goods set lets the player choose among
 * alternatives, and each choice is written into the relic state's pickedGoods table at
 * [decisionIndex][setIndex]. A set of currently picked good names is passed to every goods slot.
 * Once the investigation starts, goods slots switch to locked views of delivered versus required
 * amounts and the button turns off. Start wires the button and tooltip only once.
 */
using System;
using System.Collections.Generic;
using Rendania.Model;
using Rendania.View;
using Rendania.View.HUD;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI.Relics
{
    public class RelicDecisionSlot : GameMB, ISlot
    {
        [SerializeField] Button button;
        [SerializeField] Image blend;
        [SerializeField] GameObject checkmark;
        [SerializeField] TMP_Text label;
        [SerializeField] SimpleTooltipRemoteTrigger tooltipTrigger;
        [SerializeField] List<GoodsSetSlot> goodsSlots;
        [SerializeField] List<RelicWorkingEffectSlot> workingEffects;

        Relic relic;
        RelicDecision decision;
        int decisionIndex;
        /// <summary>
        /// Panel callback; receives decisionIndex when the button is clicked.
        /// </summary>
        Action<int> onClicked;

        RelicState State => relic.state;
        RelicModel Model => relic.model;

        void Start()
        {
            StartTriggers();
            StartButton();
        }

        void StartButton()
        {
            button.AddCallback(OnClicked);
        }

        void StartTriggers()
        {
            tooltipTrigger.SetUp(GetTooltipHeader, GetTooltipDesc);
        }

        public void SetUp(Relic relic, RelicDecision decision, int decisionIndex, Action<int> onClicked)
        {
            this.relic = relic;
            this.decision = decision;
            this.decisionIndex = decisionIndex;
            this.onClicked = onClicked;

            SetUpCached();
            SetUpGoods();
            SetUpWorkingEffects();
            SetUpCheckmark();
            SetUpLabel();
            SetUpButton();
            SetUpTrigger();
            SetActive(true);
        }

        /// <summary>
        /// Names of the goods currently picked across all sets of this decision; shared by
        /// reference with every active goods slot.
        /// </summary>
        readonly HashSet<string> pickedGoods = new();

        void SetUpCached()
        {
            // Rebuilt from scratch on each SetUp so names from earlier picks do not linger.
            pickedGoods.Clear();
            int setIndex = 0;
            foreach (GoodsSet item in Model.GetRequriedGoods(BiomeService.DifficultyIndex, decisionIndex))
            {
                pickedGoods.Add(GetCurrentGoodFor(setIndex++, item).name);
            }
        }

        void OnGoodChanged(int setIndex, int goodIndex)
        {
            // The old pick's name is removed before the state index changes and the new name added
            // after, so the set follows the state.
            pickedGoods.Remove(GetCurrentGoodFor(setIndex).Name);
            State.pickedGoods[decisionIndex][setIndex] = goodIndex;
            pickedGoods.Add(GetCurrentGoodFor(setIndex).Name);
        }

        void SetUpWorkingEffects()
        {
            int index = 0;
            foreach (EffectModel item in decision.workingEffects)
            {
                GetOrCreate(workingEffects, index++).SetUp(item, ShouldHighlightWorkingEffect());
            }

            HideRest(workingEffects, index);
        }

        bool ShouldHighlightWorkingEffect()
        {
            // True only while the investigation runs and this slot's decision is the chosen one.
            return relic.IsInvestigationStarted()
                && !relic.IsInvestigationFinished()
                && relic.state.decisionIndex == decisionIndex;
        }

        void SetUpGoods()
        {
            // After the start the picks are fixed, so goods show delivery progress instead of
            // selectors.
            if (relic.IsInvestigationStarted())
            {
                SetUpLocked();
                return;
            }

            SetUpActive();
        }

        void SetUpActive()
        {
            int index = 0;
            foreach (GoodsSet item in Model.GetRequriedGoods(BiomeService.DifficultyIndex, decisionIndex))
            {
                // Arguments are evaluated left to right, so the slot, the current good and the set
                // index all use the same value; index++ advances it only afterwards.
                GetOrCreate(goodsSlots, index).SetUpActive(
                    item,
                    GetCurrentGoodFor(index, item),
                    index++,
                    pickedGoods,
                    OnGoodChanged
                );
            }

            HideRest(goodsSlots, index);
        }

        void SetUpLocked()
        {
            int index = 0;
            foreach (GoodsSet item in Model.GetRequriedGoods(BiomeService.DifficultyIndex, decisionIndex))
            {
                // The alternative the player picked in this set; the delivered amount comes from
                // the relic state and the required amount from the reference. Example: picked
                // index 1 uses item.goods[1].
                GoodRef goodRef = item.goods[GetPickedIndexFor(index)];
                GetOrCreate(goodsSlots, index).SetUpLocked(
                    new Good(goodRef.Name, State.deliveredGoods.GetAmount(goodRef.Name)), goodRef.amount
                );
                index++;
            }

            HideRest(goodsSlots, index);
        }

        Good GetCurrentGoodFor(int setIndex, GoodsSet set) => set.goods[GetPickedIndexFor(setIndex)].ToGood();

        GoodRef GetCurrentGoodFor(int setIndex) => decision.RequriedGoods[setIndex]
            .goods[GetPickedIndexFor(setIndex)];

        /// <summary>
        /// The state table is indexed first by decision, then by goods set; the value is the chosen
        /// alternative within that set.
        /// </summary>
        int GetPickedIndexFor(int setIndex) => State.pickedGoods[decisionIndex][setIndex];

        void SetUpCheckmark()
        {
            // The checkmark marks the chosen decision only until the investigation finishes.
            checkmark.SetActive(State.decisionIndex == decisionIndex && !relic.IsInvestigationFinished());
        }

        void SetUpLabel()
        {
            label.text = relic.GetDecisionLabel(decisionIndex);
        }

        void SetUpButton()
        {
            // Clicking is allowed only before the investigation starts.
            SwitchButton(!relic.IsInvestigationStarted());
        }

        void SwitchButton(bool isOn)
        {
            button.interactable = isOn;
            blend.transform.MoveSibling(!isOn);
            blend.raycastTarget = isOn;
        }

        void OnClicked()
        {
            onClicked.Invoke(decisionIndex);
        }

        void SetUpTrigger()
        {
            // The tooltip is enabled only for decisions that carry a tag; its header and
            // description read the tag each time it is shown.
            tooltipTrigger.enabled = HasDecisionTag();
        }

        string GetTooltipHeader() => relic.GetDecision(decisionIndex).decisionTag.ToString();

        string GetTooltipDesc() => GetText("DecisionTag_Generic_Desc", relic.GetDecision(decisionIndex).decisionTag);

        bool HasDecisionTag() => relic.GetDecision(decisionIndex).decisionTag != null;

        void EditorSetUp()
        {
            EnsureComponent(button, out button);
            EnsureComponent(tooltipTrigger, out tooltipTrigger, path: "BG");
            EnsureComponent(checkmark, out checkmark, path: "Checkmark");
            EnsureComponent(blend, out blend, path: "Blend");
            EnsureComponent(label, out label, path: "Label");
            EnsureArray(goodsSlots, out goodsSlots);
            EnsureArray(workingEffects, out workingEffects);
        }
    }
}
