/*
 * Once the map has loaded, stretches the plane to the field grid size times multiplayer and
 * centres it on the grid, e.g. a 100×60 map scales to 100 by 60 and sits at x 50, z 30.
 */
using UnityEngine;

namespace Rendania.View.Map
{
    public class MapPlane : GameMB
    {
        [SerializeField] private float multiplayer = 1;
        void Start() => MapService.AddLoadingCallback(Resize);

        void Resize()
        {
            int width = MapService.Fields.width;
            int height = MapService.Fields.height;

            transform.localScale = new Vector3(width * multiplayer, height * multiplayer, transform.localScale.z);

            transform.localPosition = new Vector3(width / 2f, transform.localPosition.y, height / 2f);
        }
    }
}
