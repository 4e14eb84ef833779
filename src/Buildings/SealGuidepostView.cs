/*
 * Decoration view whose guidepost part turns toward a target whenever the building's rotation is
 * shown. Outside a sealed biome it points to the main hearth; inside one it uses the first placed
 * seal, else the seal field from the seal service, and aims at that field's centre computed from
 * the difficulty's seal size.
 */
using System.Linq;
using UnityEngine;

namespace Rendania.Buildings
{
    public class SealGuidepostView : DecorationView
    {
        [Header("Guidepost")]
        [SerializeField] private Transform guidePostRotator = default;


        public override void ShowRotation(int rotation, Vector2Int size)
        {
            base.ShowRotation(rotation, size);

            // The guidepost's turn is recomputed after every base rotation update.
            RotateTowardsSeal();
        }

        private void RotateTowardsSeal()
        {
            guidePostRotator.localRotation = Quaternion.Euler(0f, GetRotation(), 0f);
        }

        private float GetRotation()
        {
            var field = GetTargetField();
            var center = GetCenter(field);
            // With the guidepost north of the target, dir is (0, 0, 1): Atan2(1, 0) gives 90, plus
            // 90 yields a local Y rotation of 180.
            return GetTargetRotation(center - Position) + 90;
        }

        private float GetTargetRotation(Vector3 dir)
        {
            // Z is the first argument and x is negated, so a direction of (-1, 0, 0) gives 0
            // degrees.
            return Mathf.Atan2(dir.z, -dir.x) * Mathf.Rad2Deg;
        }

        private Vector2Int GetTargetField()
        {
            if (!GameMB.GameSealService.IsSealedBiome())
                return GameMB.BuildingsService.GetMainHearth().Field;

            // A placed seal takes priority over the field reported by the seal service.
            if (GameMB.BuildingsService.Seals.Count > 0)
                return GameMB.BuildingsService.Seals.Values.First().Field;

            return GameMB.GameSealService.GetSealField();
        }

        private Vector3 GetCenter(Vector2Int field)
        {
            // Outside a sealed biome the field is ignored and the hearth's own centre is used.
            if (!GameMB.GameSealService.IsSealedBiome())
                return GameMB.BuildingsService.GetMainHearth().Center;

            var seal = GameMB.BiomeService.Difficulty.inGameSeal;
            // Centre is the field's world position offset by half the seal's size on x and z; a 4
            // by 6 seal adds (2, 0, 3).
            return field.ToWorld() + new Vector3(seal.size.x / 2f, 0, seal.size.y / 2f);
        }


        public override void EditorSetUp()
        {
            this.EnsureComponent(guidePostRotator, out guidePostRotator, "Content/ToRotate/Guidepost");
            base.EditorSetUp();
        }
    }
}
