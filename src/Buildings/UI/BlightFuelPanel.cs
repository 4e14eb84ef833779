/*
 * Shows the main-storage amount of the blight fuel good against the global count of free cysts. It
 * does this with a slider, a colored fill, a fuel/total counter and a good slot. Start registers a
 * periodic refresh with slight desync, and SetUp forces an immediate refresh. Both run the same
 * bar and slot update.
 */
using Rendania.View.HUD;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI
{
    public class BlightFuelPanel : GameMB
    {
        [SerializeField] Slider bar;
        [SerializeField] Image fill;
        [SerializeField] TMP_Text counter;
        [SerializeField] GoodSlot slot;

        [Header("Settings")]
        [SerializeField] float percForMediumColor = .5f;
        [SerializeField] float percForHighColor = 1;
        [SerializeField] Color lowColor;
        [SerializeField] Color mediumColor;
        [SerializeField] Color highColor;

        void Start()
        {
            SetUpSlowUpdate(SlowUpdate, slightDesync: true);
        }

        public void SetUp()
        {
            SlowUpdate();
        }

        void SlowUpdate()
        {
            UpdateBar();
            UpdateSlot();
        }

        void UpdateBar()
        {
            int total = BlightService.CountGlobalFreeCysts();
            int fuel = StorageService.Main.GetAmount(GetFuelName());

            // Taking the max with 1 keeps the slider's maximum at least 1 when there are no free
            // cysts.
            bar.maxValue = Mathf.Max(1, total);
            bar.value = fuel;
            fill.color = GetColorFor(fuel, total);
            counter.text = $"{fuel}/{total}";
        }

        Color GetColorFor(int fuel, int cysts)
        {
            // Zero cysts counts as fully covered, so the high color is used and the ratio below
            // never divides by zero.
            if (cysts == 0)
            {
                return highColor;
            }

            // The ratio picks the color band: with the defaults 0.5 and 1 and 10 cysts, 3 fuel
            // gives 0.3 (low), 7 gives 0.7 (medium), and 10 or more gives high.
            float perc = (float)fuel / cysts;

            if (perc < percForMediumColor)
            {
                return lowColor;
            }

            if (perc < percForHighColor)
            {
                return mediumColor;
            }

            return highColor;
        }

        void UpdateSlot()
        {
            slot.SetUp(
                new Model.Good(GetFuelName(), StorageService.Main.GetAmount(GetFuelName()))
            );
        }

        string GetFuelName()
        {
            return MB.Settings.blightConfig.blightPostFuel.Name;
        }

        void EditorSetUp()
        {
            EnsureComponent(bar, out bar, "Bar");
            EnsureComponent(fill, out fill, "Fill");
            EnsureComponent(counter, out counter, "Bar/Counter");
            EnsureComponent(slot, out slot, "Slot");
        }
    }
}
