/*
 * One caravan option in the pick panel. It shows the villagers grouped by race with counts, the
 * bonus goods and effects, and a hover tooltip listing the base embark goods. The panel passes in
 * the state, the starting pick flag and the click callback through SetUp. A click only hands this
 * slot back to that callback, and the panel drives highlight and clickability through Pick,
 * Unpick, SetPick and SwitchButton.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniRx;
using Rendania.Model;
using Rendania.Model.State;
using Rendania.View.HUD;
using Rendania.View.UI;

namespace Rendania.View.Menu.Pick
{
    public class CaravanPickSlot : WorldMB
    {
        [SerializeField] Button button;
        [SerializeField] UIHighlight highlight;
        [SerializeField] TooltipTrigger baseGoodsTooltipTrigger;
        [SerializeField] List<RaceSlot> raceSlots;
        [SerializeField] List<GoodSlot> goodsSlots;
        [SerializeField] List<EffectSlot> effectsSlots;

        EmbarkCaravanState state;
        Action<CaravanPickSlot> onClick;
        
        void Start()
        {
            StartButtons();
            StartTriggers();
        }
        
        void StartButtons()
        {
            button.AddCallback(OnClick);
        }

        void StartTriggers()
        {
            // Both subscriptions are bound to this object's lifetime through AddTo.
            baseGoodsTooltipTrigger.OnPointerEnter.Subscribe(_ => ShowBaseGoodsTooltip()).AddTo(this);
            baseGoodsTooltipTrigger.OnPointerExit.Subscribe(_ => HideBaseGoodsTooltip()).AddTo(this);
        }
        
        
        
        /// <summary>
        /// Must run before the slot is clicked or hovered, because OnClick and the tooltip read
        /// onClick and state.
        /// </summary>
        public void SetUp(EmbarkCaravanState state, bool isPicked, Action<CaravanPickSlot> onClick)
        {
            this.state = state;
            this.onClick = onClick;
            
            SetUpRaces();
            SetUpGoods();
            SetUpEffects();
            SetPick(isPicked);
            
            SetActive(true);
        }


        void SetUpRaces()
        {
            // Each distinct race is listed once with its count; for example, villagers [A, A, B]
            // give A with 2 and B with 1. Places up to Settings.gameplayRaces then show the
            // unknown icon, and any beyond that go to HideRest.
            int i = 0;
                
            foreach(var race in GetRevealedRaces())
                GetOrCreate(raceSlots, i++).SetUp(race, GetAmountOf(race));

            // not really supported atm, but will be useful if there's more races in the future
            for(; i < Settings.gameplayRaces; i++)
                GetOrCreate(raceSlots, i).SetUpUnknown();

            HideRest(raceSlots, i);
        }

        int GetAmountOf(RaceModel race)
        {
            // state.villagers holds race names, so matching is by race.Name.
            return state.villagers.Count(v => v == race.Name);
        }
        
        void SetUpGoods()
        {
            SetUpGoods(goodsSlots, state.bonusEmbarkGoods);
        }

        void SetUpEffects()
        {
            SetUpEffects(effectsSlots, state.bonusEmbarkEffects);
        }
        

        IEnumerable<RaceModel> GetRevealedRaces()
        {
            return state.villagers.Distinct().Select(Settings.GetRace);
        }
        
        
        

        void OnClick()
        {
            onClick.Invoke(this);
        }

        /// <summary>
        /// Pick and Unpick use Highlight and Unhighlight for the panel's choices, while SetPick
        /// uses the Force variants when building or locking. Both apply to the slot highlight and
        /// to every race slot's highlight.
        /// </summary>
        public void Pick()
        {
            highlight.Highlight();
            foreach(var slot in raceSlots)
                slot.Highlight.Highlight();
        }

        public void Unpick()
        {
            highlight.Unhighlight();
            foreach(var slot in raceSlots)
                slot.Highlight.Unhighlight();
        }

        public void SetPick(bool isPicked)
        {
            if(isPicked)
            {
                highlight.ForceHighlight();
                foreach(var slot in raceSlots)
                    slot.Highlight.ForceHighlight();
            }
            else
            {
                highlight.ForceUnhighlight();
                foreach(var slot in raceSlots)
                    slot.Highlight.ForceUnhighlight();
            }
        }

        public void SwitchButton(bool isInteractable)
        {
            button.interactable = isInteractable;
        }

        public EmbarkCaravanState GetState()
        {
            return state;
        }




        void ShowBaseGoodsTooltip()
        {
            // Shows state.embarkGoods, the base goods, as opposed to the bonus goods listed in the
            // slot itself.
            TooltipsService.Get<GoodsListTooltip>().Show(baseGoodsTooltipTrigger.GetRectTransform(), state.embarkGoods);
        }

        void HideBaseGoodsTooltip()
        {
            TooltipsService.Get<GoodsListTooltip>().Hide(baseGoodsTooltipTrigger.GetRectTransform());
        }
            
        


        #region Setup
        
        void EditorSetUp()
        {
            this.EnsureComponent(ref button);
            this.EnsureComponent(ref highlight);
            this.EnsureComponent(ref baseGoodsTooltipTrigger, "Bonuses/Base");
            this.EnsureArray(ref raceSlots);
            this.EnsureArray(ref goodsSlots);
            this.EnsureArray(ref effectsSlots);
        }

        #endregion
    }
}
