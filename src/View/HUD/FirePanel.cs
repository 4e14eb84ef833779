/*
 * Shows the fuel choice panel while fire mode is on. The ModeService.FireMode stream is split into
 * an on branch and an off branch, which show or hide the panel's content. These subscriptions
 * start right away in Start. Slot and button setup runs later, from the GameServices loading
 * callback, and reads the fuel list from GoodsService.
 */
using Rendania.View.Cameras;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Assertions;

namespace Rendania.View.HUD
{
    public class FirePanel : GameMB
    {
        [SerializeField] FuelButton[] slots;
        [SerializeField] Button button;
        [SerializeField] GameObject content;

        void Start()
        {
            GameServices.AddLoadingCallback(SetUp);
            SubscribeForMode();
        }

        void SubscribeForMode()
        {
            ModeService.FireMode.Where(isOn => isOn).Subscribe(OnModeStart).AddTo(this);
            ModeService.FireMode.Where(isOn => !isOn).Subscribe(OnModeEnd).AddTo(this);
        }

        void SetUp()
        {
            SetUpSlots();
            SetUpButton();
        }

        /// <summary>
        /// Slot i gets fuel i and every later slot is hidden. With 3 fuels and 5 slots, slots 0–2
        /// show fuels and slots 3–4 hide. There must be at least as many slots as fuels, and the
        /// assertion checks this only when DebugModes.Assertions is on.
        /// </summary>
        void SetUpSlots()
        {
            if (DebugModes.Assertions)
                Assert.IsTrue(slots.Length >= GoodsService.Fuels.Length,
                    $"Not enough fuel buttons {slots.Length} to contain {GoodsService.Fuels.Length} fuels");
            
            for (int i = 0; i < GoodsService.Fuels.Length; i++)
            {
                slots[i].Show(GoodsService.Fuels[i]);
            }

            for (int i = GoodsService.Fuels.Length; i < slots.Length; i++)
            {
                slots[i].Hide();
            }
        }

        void SetUpButton()
        {
            button.onClick.AddListener(ModeService.FireButtonClicked);
        }

        void OnModeStart()
        {
            SwitchPreview(true);
        }

        void OnModeEnd()
        {
            SwitchPreview(false);
        }

        void SwitchPreview(bool isOn)
        {
            content.SetActive(isOn);
        }


        void EditorSetUp()
        {
            this.EnsureComponent(button, out button, "FireIndicator");
            EnsureComponent(content, out content, "FireContent");
            this.EnsureArray(slots, out slots);
            content.SetActive(false);
        }
    }
}
