/*
 * Marks one resource deposit on the map and shows whether it lies within reach of a gatherer hut.
 * SetUp stores the deposit and hut, fills the icon and grade badge, applies the initial range look
 * without animation, aims the WorldIndicator at the deposit center and activates the object. After
 * that, Update asks DepositsService.InDistance every frame. Only when the answer flips does it
 * tween the scale and swap the highlight color through DOTween. With no hut, the indicator stays
 * static in the out-of-range look.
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
    public class DepositIndicator : GameMB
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
        private Image grade;

        [SerializeField]
        private WorldIndicator indicator;

        [Header("Colors")]
        [SerializeField]
        private Color inColor;

        [SerializeField]
        private Color outColor;

        private ResourceDeposit deposit;

        private GathererHut hut;

        /// <summary>
        /// Last range state applied to the visuals. Update compares against it, so a tween starts
        /// once per transition instead of every frame.
        /// </summary>
        private bool inRange;

        public void SetUp(ResourceDeposit deposit, GathererHut hut)
        {
            this.deposit = deposit;
            this.hut = hut;
            SetUpIcon();
            SetUpGrade();
            SetUpInRange();
            SetUpIndicator();
            SetActive(true);
        }

        private void SetUpIcon()
        {
            icon.sprite = deposit.Model.Icon;
        }

        private void SetUpGrade()
        {
            grade.sprite = deposit.Model.minGradeToCollect.textIcon;
            // The grade badge's parent is shown only when the model asks for it, but the sprite is
            // assigned either way.
            grade.SetParentActive(deposit.Model.displayMinGradeOnIndicator);
        }

        private void SetUpIndicator()
        {
            indicator.SetTarget(deposit.Center);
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
            // The enlarge happens only while the hut is not yet placed, so a finished hut marks
            // reachable deposits by color alone.
            if (!hut.state.placed)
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
        /// Applies the range look instantly, with no tween. Example: with targetScale 1.5, a
        /// deposit in range of an unplaced hut starts at scale 1.5 with inColor. For a placed hut
        /// it stays at scale 1 with inColor.
        /// </summary>
        private void SetUpInRange()
        {
            if (!InHutsRange())
            {
                transform.localScale = Vector3.one;
                highlight.color = outColor;
                inRange = false;
            }
            else
            {
                float scale = (hut.state.placed ? 1 : targetScale);
                transform.localScale = new Vector3(scale, scale, scale);
                highlight.color = inColor;
                inRange = true;
            }
        }

        private void Update()
        {
            // A null hut means the indicator was set up by the global highlight, so range is never
            // rechecked.
            if (!(hut == null))
            {
                bool flag = InHutsRange();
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

        private bool InHutsRange()
        {
            return hut != null && GameMB.DepositsService.InDistance(hut, deposit);
        }

        private void EditorSetUp()
        {
            this.EnsureComponent<Image>(icon, out icon, "Icon");
            this.EnsureComponent<Image>(highlight, out highlight, "BG");
            this.EnsureComponent<Image>(grade, out grade, "Grade");
        }
    }
}
