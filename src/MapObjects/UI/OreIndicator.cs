/*
 * Marks one ore spot and shows whether a mine's footprint covers it. SetUp stores the ore and
 * mine, sets the icon, applies the initial covered look without animation, aims the WorldIndicator
 * at the ore center and activates the object. Update then reruns the footprint test each frame and
 * tweens scale and color only when the result changes. Without a mine, the indicator stays in the
 * uncovered look.
 */
using Rendania.Buildings;
using Rendania.MapObjects.Controller;
using UnityEngine;
using UnityEngine.InputSystem;
using Cysharp.Threading.Tasks;


using UniRx;
using Sirenix.OdinInspector;
using UnityEngine.Serialization;
using Sirenix.Serialization;
using Rendania;
using Rendania.Buildings.Orders;
using Rendania.Buildings.UI;
using Rendania.Services;
using Rendania.Model;
using static Rendania.MB;
using Rendania.Controller;
using Rendania.Buildings.Terrain;
using Rendania.Model.State;
using Rendania.MapObjects;
using Rendania.View;
using Rendania.View.HUD;
using Rendania.WorldMap.UI;
using Rendania.View.UI;
using Newtonsoft.Json;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;

namespace Rendania.MapObjects.UI
{
    public class OreIndicator : GameMB
    {
        [Header("Anim")]
        [SerializeField]
        private Ease easeIn = Ease.OutQuad;

        [SerializeField]
        private Ease easeOut = Ease.OutSine;

        [SerializeField]
        private float duration = 0.1f;

        [SerializeField]
        private float targetScale = 1.5f;

        [SerializeField]
        private Image icon;

        [SerializeField]
        private Image highlight;

        [SerializeField]
        private WorldIndicator indicator;

        [Header("Colors")]
        [SerializeField]
        private Color inColor;

        [SerializeField]
        private Color outColor;

        private Mine mine;

        private Ore ore;

        /// <summary>
        /// Covered state last applied, which lets Update act only on a change.
        /// </summary>
        private bool inRange;

        public void SetUp(Ore ore, Mine mine)
        {
            this.ore = ore;
            this.mine = mine;
            SetUpIcon();
            SetUpInRange();
            SetUpIndicator();
            SetActive(true);
        }

        private void SetUpIcon()
        {
            icon.sprite = ore.Model.Icon;
        }

        private void SetUpIndicator()
        {
            indicator.SetTarget(ore.Center);
        }

        public void Highlight()
        {
            highlight.color = outColor;
            transform.localScale = Vector3.one;
            SetActive(true);
        }

        public void Unhiglight()
        {
            SetActive(false);
        }

        private void ShowInRange()
        {
            inRange = true;
            highlight.color = inColor;
            // Scaling up applies only while the mine is unplaced, so a placed mine shows coverage
            // by color alone.
            if (!mine.state.placed)
            {
                transform.DOScale(targetScale, duration).SetEase(easeIn);
            }
        }

        private void ShowOutsideRange()
        {
            inRange = false;
            highlight.color = outColor;
            transform.DOScale(Vector3.one, duration).SetEase(easeOut);
        }

        /// <summary>
        /// Instant version of the range look. With targetScale 1.5, an ore under an unplaced mine
        /// starts at scale 1.5 with inColor, and under a placed mine at scale 1.
        /// </summary>
        private void SetUpInRange()
        {
            if (!IsOreUnderMine())
            {
                transform.localScale = Vector3.one;
                highlight.color = outColor;
                inRange = false;
            }
            else
            {
                float scale = (mine.state.placed ? 1 : targetScale);
                transform.localScale = new Vector3(scale, scale, scale);
                highlight.color = inColor;
                inRange = true;
            }
        }

        private void Update()
        {
            // A null mine skips the per-frame test entirely.
            if (!(mine == null))
            {
                bool flag = IsOreUnderMine();
                if (flag && !inRange)
                {
                    ShowInRange();
                }
                else if (!flag && inRange)
                {
                    ShowOutsideRange();
                }
            }
        }

        /// <summary>
        /// Also false when no mine was given, which is the case for the global key highlight.
        /// </summary>
        private bool IsOreUnderMine()
        {
            return mine != null && IseOreUnder(mine.Field, mine.Size);
        }

        /// <summary>
        /// Scans every cell of the rectangle that starts at isoPos with the given size. Example: a
        /// mine at (4,7) with size (2,2) covers (4,7), (5,7), (4,8) and (5,8), so ore at (5,8)
        /// returns true and ore at (6,7) returns false. A size with a zero or negative side covers
        /// no cell.
        /// </summary>
        private bool IseOreUnder(Vector2Int isoPos, Vector2Int size)
        {
            for (int i = isoPos.x; i < isoPos.x + size.x; i++)
            {
                for (int j = isoPos.y; j < isoPos.y + size.y; j++)
                {
                    if (ore.Field == new Vector2Int(i, j))
                        return true;
                }
            }
            return false;
        }

        private void EditorSetUp()
        {
            this.EnsureComponent<Image>(icon, out icon, "Icon");
            this.EnsureComponent<Image>(highlight, out highlight, "BG");
        }
    }
}
