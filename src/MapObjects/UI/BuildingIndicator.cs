/*
 * Shows a world-anchored marker with an icon. SetUp puts the sprite on the icon image, points the
 * WorldIndicator at a world position and then activates the object. RelicsIndicatorsController
 * drives it through the position-and-sprite overload.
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
namespace Rendania.MapObjects.UI
{
    public class BuildingIndicator : GameMB
    {
        [SerializeField]
        private Image icon;

        [SerializeField]
        private WorldIndicator indicator;

        /// <summary>
        /// Overload for placed buildings: it reads the center and the model icon, so the building
        /// and its BuildingModel must be non-null.
        /// </summary>
        public void SetUp(Building building)
        {
            SetUp(building.Center, building.BuildingModel.icon);
        }

        public void SetUp(Vector3 center, Sprite icon)
        {
            SetUpIcon(icon);
            SetUpIndicator(center);
            SetActive(true);
        }

        private void SetUpIcon(Sprite sprite)
        {
            icon.sprite = sprite;
        }

        private void SetUpIndicator(Vector3 center)
        {
            indicator.SetTarget(center);
        }

        /// <summary>
        /// Editor helper that fills the serialized references. The icon image is looked up under
        /// the child path Mask/Icon.
        /// </summary>
        private void EditorSetUp()
        {
            this.EnsureComponent<WorldIndicator>(indicator, out indicator);
            this.EnsureComponent<Image>(icon, out icon, "Mask/Icon");
        }
    }
}
