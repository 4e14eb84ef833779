/*
 * Marker that sets its icon to the round water icon of the spring model found on the field, then
 * positions itself.
 */
using UnityEngine;
using Rendania.MapObjects;

namespace Rendania.Controller.Events {
public class SpringMarker : WorldSpaceMarker {

    [SerializeField] SpriteRenderer icon;

    public override void Show(Vector2Int field) {
        icon.sprite = GetIcon(field);
        base.Show(field);
    }

    Sprite GetIcon(Vector2Int field) {
        return (MapService.GetObjectOn(field) as Spring).Model.water.roundIcon;
    }

}
}
