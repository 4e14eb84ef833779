/*
 * Places a seal on its state's field in map-local space, passes the state on to its highlight, and
 * activates itself. WorldSealsController calls SetUp right after instantiating the seal.
 */
using Rendania.WorldMap.Services;
using UnityEngine;

namespace Rendania.WorldMap.Controllers
{
    public class WorldSeal : WorldMB
    {

        #region State

        WorldSealState state;

        #endregion

        #region Settings

        [SerializeField] WorldSealHighlight highlight;

        #endregion


        public void SetUp(WorldSealState state)
        {
            this.state = state;
            SetUpPosition();
            SetUpHighlight();
            SetActive(true);
        }


        void SetUpPosition()
        {
            transform.localPosition = WorldMapUtils.CubicToWorld(state.field);
        }


        void SetUpHighlight()
        {
            highlight.SetUp(state);
        }


        void EditorSetUp()
        {
            this.EnsureComponent(highlight, out highlight, "Highglight", 0);
        }
    }
}
