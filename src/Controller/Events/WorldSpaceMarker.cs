/*
 * Base marker that moves to a grid field's world position and then activates itself.
 */
using UnityEngine;

namespace Rendania.Controller.Events {
public class WorldSpaceMarker : GameMB {

    public virtual void Show(Vector2Int field) {
        transform.localPosition = field.ToWorld();
        SetActive(true);
    }

}
}
