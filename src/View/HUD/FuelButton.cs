/*
 * A toggle for whether one fuel may be burned. Show binds a fuel to this button and displays it. A
 * click flips that fuel's flag in HearthService, keyed by the fuel's name, and redraws the icon,
 * which is greyed out while burning is off.
 */
using Rendania.Model;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Assertions;

namespace Rendania.View.HUD
{
    public class FuelButton : GameMB
    {
        [SerializeField] Button button;
        [SerializeField] Image icon;

        GoodModel fuel;

        void Start()
        {
            button.onClick.AddListener(OnClick);
        }

        public void Show(GoodModel fuel)
        {
            this.fuel = fuel;
            SetUpIcon();
            SetActive(true);
        }

        void SetUpIcon()
        {
            icon.sprite = fuel.icon;
            // A null material leaves the Image on its default material, so only non-burnable fuels
            // get the greyscale look.
            icon.material = HearthService.CanBeBurned(fuel.Name) ? null : Prefabs.UIGreyscaleMaterial;
        }

        public void Hide()
        {
            SetActive(false);
        }

        void OnClick()
        {
            Assert.IsNotNull(fuel, "This fuel slot should be hidden!");
            HearthService.SetCanBeBurned(fuel.Name, !HearthService.CanBeBurned(fuel.Name));
            SetUpIcon();
        }


        void EditorSetUp()
        {
            this.EnsureComponent(button, out button);
            this.EnsureComponent(icon, out icon, "Icon");
        }
    }
}
