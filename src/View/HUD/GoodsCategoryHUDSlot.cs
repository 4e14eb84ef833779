/*
 * HUD slot for one goods category that shows the category icon, its trend marker and the summed
 * stored amount of the category's discovered HUD goods. SetUp wires everything in one pass and
 * keeps the slot hidden until at least one such good has been discovered; later discoveries reveal
 * it through Show. A click, or a blackboard request for this category while the slot is not
 * picked, goes to the click callback, which receives the slot. Pick and Unpick then switch the
 * highlights and the picked flag.
 */
using Rendania.Model;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using UniRx;

namespace Rendania.View.HUD
{
    public class GoodsCategoryHUDSlot : GameMB, ISlot
    {
        [SerializeField] private Button button;
        [SerializeField] private Image icon;
        [SerializeField] private CounterText counter;
        [SerializeField] private GoodsCategoryTrendMarker trendMarker;
        [SerializeField] private UIHighlight[] highlights;
        
        private GoodCategoryModel category;
        private Action<GoodsCategoryHUDSlot> clickCallback;
        private Action activationCallback;
        private bool isPicked;
        protected List<string> allGoods;
        protected List<string> currentGoods;

        private void Start()
        {
            StartButton();
        }

        private void StartButton()
        {
            button.onClick.AddListener(OnClick);
        }

        /// <summary>
        /// Order matters: the goods lists must exist before the discovery subscription and before
        /// the final visibility check reads currentGoods.
        /// </summary>
        public void SetUp(GoodCategoryModel category, Action<GoodsCategoryHUDSlot> clickCallback, Action activationCallback)
        {
            this.category = category;
            this.clickCallback = clickCallback;
            this.activationCallback = activationCallback;

            SetUpIcon();
            SetUpTrends();
            SetUpGoodsLists();
            SetUpUpdate(SelfUpdate, true);
            PrepareForEvents();
            // With zero discovered goods the slot starts hidden.
            SetActive(currentGoods.Count > 0);
        }

        protected virtual void SetUpGoodsLists()
        {
            // allGoods holds every HUD-shown good of this category; currentGoods is the discovered
            // subset that the counter sums and GetGoodsToShow returns.
            allGoods = Settings.Goods
                .Where(g => g.category == category && g.isOnHUD)
                .ToNamesList();
            
            currentGoods = allGoods.Where(StorageService.WasDiscovered).ToList();
        }

        protected virtual void PrepareForEvents()
        {
            GameBlackboardService.OnGoodDiscovered
                .Subscribe(OnGoodDiscovered)
                .AddTo(this);

            GameBlackboardService.GoodsCategoryRequested
                .Where(IsMatchingCategory)
                .Subscribe(GoodsCategoryRequested)
                .AddTo(this);
        }

        private void OnGoodDiscovered(string goodName)
        {
            // Goods of other categories, or goods not flagged for the HUD, are ignored.
            if (!allGoods.Contains(goodName)) 
                return;
            
            currentGoods.Add(goodName);
            
            // The first discovery in a hidden slot reveals it and fires the activation callback.
            if (!ActiveSelf)
                Show();
        }

        private void GoodsCategoryRequested(GoodCategoryModel category)
        {
            // A request for a category that is already picked does nothing, so the callback is not
            // run again for it.
            if (isPicked) return;
            
            clickCallback(this);
        }

        public void Show()
        {
            Activate();
            activationCallback();
        }

        protected virtual void SetUpIcon()
        {
            icon.sprite = category.icon;
        }

        private void SetUpTrends()
        {
            trendMarker.SetUp(category);
        }

        public void Pick()
        {
            isPicked = true;
            for (int i = 0; i < highlights.Length; i++)
            {
                highlights[i].Highlight();
            }
        }

        public void Unpick()
        {
            isPicked = false;
            for (int i = 0; i < highlights.Length; i++)
            {
                highlights[i].Unhighlight();
            }
        }

        private void SelfUpdate()
        {
            UpdateCounter();
        }

        private void UpdateCounter()
        {
            counter.Set(SumTrackedGoods());
        }

        private int SumTrackedGoods()
        {
            // Sums the current storage amounts; an empty list gives 0.
            return currentGoods.Sum(g => StorageService.GetAmount(g));
        }

        public virtual bool IsTracked(string goodName)
        {
            // Unlike the counter, this checks only the good's category and ignores the HUD flag
            // and discovery.
            return IsMatchingCategory(Settings.GetGood(goodName).category);
        }

        public bool IsMatchingCategory(GoodCategoryModel category)
        {
            return this.category == category;
        }

        private void OnClick()
        {
            clickCallback(this);
        }

        public List<string> GetGoodsToShow()
        {
            // Returns the field itself, so later discoveries appear in the list the caller holds.
            return currentGoods;
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(button, out button);
            this.EnsureComponent(trendMarker, out trendMarker, "TrendMarker");
            this.EnsureComponent(icon, out icon, "Icon");
            this.EnsureComponent(counter, out counter, "Counter");
            this.EnsureArray(highlights, out highlights);
            SetActive(false);
        }
    }
}
