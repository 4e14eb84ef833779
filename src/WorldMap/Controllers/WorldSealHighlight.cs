/*
 * Colours the sprites around a seal, one per cubic direction: the active colour when the
 * neighbouring field can be picked, the default colour otherwise. Colours are recomputed on SetUp
 * and whenever a debug refresh, a seal fragment change or a picked modifier reward is signalled.
 */
using UnityEngine;
using UniRx;

namespace Rendania.WorldMap.Controllers
{
    public class WorldSealHighlight : WorldMB
    {

        #region State

        WorldSealState state;

        #endregion

        #region Settings

        [SerializeField] SpriteRenderer[] sprites;
        [Header("Settings")]
        [SerializeField] Color defaultColor;
        [SerializeField] Color activeColor;

        #endregion


        void Start()
        {
            WorldBlackboardService.MapDebugRefreshRequested
                .Subscribe(_ => UpdateHighlight())
                .AddTo(this);
            WorldBlackboardService.OnSealFragmentsAmountChanged.Subscribe(_ => UpdateHighlight()).AddTo(this);
            WorldBlackboardService.OnModifierRewardPicked.Subscribe(_ => UpdateHighlight()).AddTo(this);
        }


        public void SetUp(WorldSealState state)
        {
            this.state = state;
            UpdateHighlight();
        }


        void UpdateHighlight()
        {
            // Sprite i is tied to CubicDirections[i], so the sprite array must not be longer than
            // the direction table.
            for (var i = 0; i < sprites.Length; i++)
            {
                sprites[i].color = WorldMapService.CanBePicked(state.field + Constants.CubicDirections[i])
                    ? activeColor
                    : defaultColor;
            }
        }


        void EditorSetUp()
        {
            this.EnsureArray(sprites, out sprites, null, 0);
        }


        /// <summary>
        /// Lays the sprites out at the six direction offsets, which requires at least six sprites.
        /// </summary>
        void FixPositions()
        {
            for (var i = 0; i < 6; i++)
            {
                sprites[i].transform.localPosition = WorldMapUtils.CubicToWorld(Constants.CubicDirections[i]);
            }
        }
    }
}
