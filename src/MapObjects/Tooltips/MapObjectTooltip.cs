/*
 * Base for tooltips bound to one map object at a time. Show remembers the object and animates in
 * at the subclass's anchor, and Hide acts only when it is given that same object.
 */
using UnityEngine;

namespace Rendania.MapObjects.Tooltips {
    public abstract class MapObjectTooltip : WorldTooltip {
        private IMapObject currentObject;

        protected abstract Transform GetAnchor();

        protected void Show(IMapObject currentObject) {
            this.currentObject = currentObject;
            AnimateShow(GetAnchor());
        }

        public void Hide(IMapObject mapObject) {
            if (currentObject != mapObject) {
                return;
            }

            SetActive(false);
            currentObject = null;
            OnHide();
        }

        protected virtual void OnHide() { }
    }
}
