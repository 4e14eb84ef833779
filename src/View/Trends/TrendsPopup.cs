/*
 * Popup that lists stored goods as buttons and plots a clicked good's trend as a line over a grid.
 * It opens whenever TrendsPopupRequested emits and closes through the hide button, and both
 * subscriptions end with the component. A slot click fetches that good's trend array from
 * TrendsService and hands its recorded prefix to the line renderer.
 */
using System.Collections.Generic;
using Rendania.Model;
using Rendania.View.HUD;
using Rendania.View.Popups;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.Trends
{
    public class TrendsPopup : Popup
    {
        [SerializeField] UILineRenderer line;
        [SerializeField] UIGridRenderer grid;
        [SerializeField] Button hideButton;
        [SerializeField] List<GoodSlotButton> slots;

        /// <summary>
        /// This is a reused buffer: ShowTrend clears and refills it, and line.points holds this
        /// same list.
        /// </summary>
        List<Vector2> points = new List<Vector2>();

        protected override void Start()
        {
            base.Start();
            StartButtons();
            PrepareToShow();
        }

        void StartButtons()
        {
            hideButton.OnClickAsObservable()
                      .Subscribe(_ => Hide())
                      .AddTo(this);
        }

        void PrepareToShow()
        {
            GameBlackboardService.TrendsPopupRequested
                                 .Subscribe(_ => Show())
                                 .AddTo(this);
        }

        void Show()
        {
            SetUpSlots();
            AnimateShow();
        }

        void SetUpSlots()
        {
            // i counts goods in storage order, so slot i gets the i-th good and HideRest receives
            // the count of slots in use.
            int i = 0;
            foreach (KeyValuePair<string, int> pairs in StorageService.GetStorage().Goods.goods)
            {
                this.GetOrCreate(slots, i++)
                    .SetUpActive(new Good(pairs), OnSlotCliked);
            }

            this.HideRest(slots, i);
        }

        void OnSlotCliked(GoodSlotButton slot)
        {
            ShowTrend(GameMB.TrendsService.GetGoodTrend(slot.GetGood().name));
        }

        void ShowTrend(int[] trend)
        {
            // indexPointer gives how many entries count, and the array must hold at least that
            // many. For example, 3 and [5, 9, 2, ...] give the points (0,5), (1,9) and (2,2) and a
            // grid width of 4.
            int length = GameMB.StateService.Trends.indexPointer;
            int max = GetMaxForTrend(trend, length);
            points.Clear();
            for (int i = 0; i < length; i++)
            {
                points.Add(new Vector2(i, trend[i]));
            }

            line.gridSize = new Vector2Int(length + 1, line.gridSize.y);
            line.points = points;
        }

        int GetMaxForTrend(int[] trend, int index)
        {
            // The scan starts at 0, so a trend with no positive entries, or an index of 0, yields
            // 0.
            int max = 0;
            for (int i = 0; i < index; i++)
            {
                if (trend[i] > max)
                    max = trend[i];
            }

            return max;
        }

        protected override GameObject GetMainParent() => content.gameObject;

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            EnsureComponent(hideButton, out hideButton, "Content/HideButton");
            EnsureComponent(grid, out grid, "Content/Grid/Grid");
            EnsureComponent(line, out line, "Content/Grid/Line");
            EnsureArray(slots, out slots);
        }
    }
}
