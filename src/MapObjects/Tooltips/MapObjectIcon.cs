/*
 * Clickable icon on a map object. A left click finds the nearest IMapObject on this object or its
 * parents and, if that object can be picked, passes it to GameInputService.Pick. After loading,
 * the tooltip trigger collider is disabled while construction or moving mode is on.
 */
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rendania.MapObjects.Tooltips {
    public class MapObjectIcon : GameMB, IPointerClickHandler {
        [SerializeField] private BoxCollider tooltipCollider;

        private void Start() {
            ModeService.AddLoadingCallback(SetUp);
        }

        private void SetUp() {
            // Each mode's value drives the collider. With AddTo, the subscriptions end when this
            // object is destroyed.
            ModeService.BuildingConstructionMode.Subscribe(AdjustCollider).AddTo(this);
            ModeService.BuildingMovingMode.Subscribe(AdjustCollider).AddTo(this);
        }

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData) {
            // The null-conditional makes a null eventData compare unequal to Left, so it is
            // ignored like a right or middle click.
            if (eventData?.button != PointerEventData.InputButton.Left) {
                return;
            }

            Pick(GetParentMapObject());
        }

        private void Pick(IMapObject mapObject) {
            if (mapObject == null) {
                return;
            }

            if (!mapObject.CanBePicked()) {
                return;
            }

            GameInputService.Pick(mapObject);
        }

        private IMapObject GetParentMapObject() {
            return transform.GetComponentInParent<IMapObject>();
        }

        private void AdjustCollider(bool isModeOn) {
            tooltipCollider.enabled = !isModeOn;
        }

        #region Editor Setup

        private void EditorSetUp() {
            this.EnsureComponent(tooltipCollider, out tooltipCollider, "WorldTooltipTrigger");
        }

        #endregion
    }
}
