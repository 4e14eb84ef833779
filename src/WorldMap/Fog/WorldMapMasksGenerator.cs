/*
 * Renders a mask of revealed world fields into a square render texture. RebuildMaskTexture sizes
 * an orthographic camera to the map and destroys the previous mask sprites. It then spawns one
 * sprite per revealed field at that field's hex world position and renders the camera once into
 * the texture. The texture is created lazily and reused, so anything holding it from
 * GetMaskTexture sees each new render.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Rendania.WorldMap.Fog
{
    public class WorldMapMasksGenerator : WorldMB
    {
        [Header("Refs")]
        [SerializeField]
        private SpriteRenderer maskPrefab;

        [SerializeField]
        private Transform masksParent;

        [SerializeField]
        private Camera cam;


        [Header("Settings")]
        [SerializeField]
        private float fieldSize = 1.24f;

        [SerializeField]
        private int textureSize = 1024;


        private RenderTexture renderTexture;

        private Dictionary<Vector3Int, WorldField> Fields => WorldMapService.FieldsMap;


        private readonly List<GameObject> masks = new List<GameObject>();


        public RenderTexture GetMaskTexture()
        {
            EnsureTexture();
            return renderTexture;
        }

        private void EnsureTexture()
        {
            if (renderTexture != null) return;

            // No depth buffer, linear ARGB32, random write enabled. The texture is created only
            // once, so changing textureSize later has no effect on an existing texture.
            renderTexture = new RenderTexture(textureSize, textureSize, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear)
            {
                enableRandomWrite = true
            };
            renderTexture.Create();
        }

        public async UniTask RebuildMaskTexture(int size)
        {
            SetUpCamera(size);
            EnsureTexture();
            ClearOldMasks();
            SpawnFieldsMasks();
            await RenderMask();
        }

        private void SetUpCamera(int size)
        {
            // Orthographic size is half the view height. With size 6: 6 × 0.537 × 2 ≈ 6.44, so the
            // view spans about 12.9 units vertically.
            cam.orthographicSize = size * WorldMapUtils.HexInnerSize * 2.0f;
        }

        private void ClearOldMasks()
        {
            foreach (var mask in masks)
            {
                Destroy(mask.gameObject);
            }

            masks.Clear();
        }

        private void SpawnFieldsMasks()
        {
            foreach (var field in Fields.Keys.Where(field => WorldMapService.IsRevealed(field)))
            {
                SpawnMask(field);
            }
        }

        private void SpawnMask(Vector3Int field)
        {
            var mask = Instantiate(maskPrefab, masksParent);
            mask.transform.localPosition = field.CubicToWorld();
            mask.transform.localScale = new Vector3(fieldSize, fieldSize, fieldSize);
            masks.Add(mask.gameObject);
        }

        private async UniTask RenderMask()
        {
            // Object.Destroy takes effect at the end of the frame, so masks cleared earlier in
            // this call still exist until then; rendering happens only after the awaited yield.
            await Tasks.Yield(GetDestroyToken());
            cam.enabled = true;
            cam.targetTexture = renderTexture;
            cam.Render();
            // The camera is enabled only for this manual Render call, so it does not redraw the
            // mask every frame.
            cam.enabled = false;
        }

        private void TestSize(int size)
        {
            RebuildMaskTexture(size).Forget();
        }
    }
}
