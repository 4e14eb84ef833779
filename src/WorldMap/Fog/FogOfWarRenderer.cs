/*
 * Draws fog of war on a mesh whose material samples a mask texture of revealed fields. Once the
 * controller and map are ready, it rebuilds the mask, gives a private material copy the mask
 * texture and a map-size value, and enables the mesh. Later rebuilds, on cycle end, on debug
 * refresh or when bonus vision changes, only redraw the mask into the same render texture, so the
 * material needs no rebinding.
 */
using Cysharp.Threading.Tasks;
using UniRx;
using UnityEngine;

namespace Rendania.WorldMap.Fog
{
    public class FogOfWarRenderer : WorldMB
    {
        [Header("Refs")]
        [SerializeField]
        private Material fogMateral;

        [SerializeField]
        private MeshRenderer meshRenderer;

        [SerializeField]
        private WorldMapMasksGenerator maskGenerator;


        private Material materialInstance;


        private void Start()
        {
            CallWhenControllerReady(SetUp);
            PrepareForEvents();
        }

        private void PrepareForEvents()
        {
            // The Loaded checks skip rebuilds while world services are not loaded; the debug
            // refresh has no such guard.
            WorldBlackboardService.OnCycleEndPhase
                .Where(phase => phase == CycleEndPhase.CycleEnded)
                .Where(_ => WorldServices.Loaded)
                .Subscribe(_ => RebuildFog())
                .AddTo(this);

            WorldBlackboardService.MapDebugRefreshRequested
                .Subscribe(_ => RebuildFog())
                .AddTo(this);

            MetaPerksService.OnBonusVisionChanged
                .Where(_ => WorldServices.Loaded)
                .Subscribe(_ => RebuildFog())
                .AddTo(this);
        }

        private void SetUp()
        {
            Log.Info($"[CS] Compute shaders support: {SystemInfo.supportsComputeShaders}");
            CallWhenMapReady(CreateFog);
            SetActive(true);
        }

        private void CreateFog()
        {
            RebuildFog();
            SetUpFogShader();
            TurnOnMesh();
        }

        private void SetUpFogShader()
        {
            EnsureMaterialInstance();

            materialInstance.SetTexture("Texture2D_4BCF785C", maskGenerator.GetMaskTexture());
            // This equals twice the mask camera's orthographicSize from SetUpCamera, which is the
            // full height that camera renders. With size 6: 6 × 0.537 × 4 ≈ 12.9.
            materialInstance.SetFloat(
                "Vector1_18E096C6",
                WorldStateService.GetGenerationModel().size * WorldMapUtils.HexInnerSize * 2.0f * 2.0f);
        }

        private void EnsureMaterialInstance()
        {
            if (materialInstance != null) return;

            // The asset is copied so that per-instance texture and float settings don't write into
            // the shared material; OnDestroy frees this copy.
            materialInstance = Instantiate(fogMateral);
            meshRenderer.sharedMaterial = materialInstance;
        }

        private void RebuildFog()
        {
            // Fire-and-forget: the mask render completes asynchronously, after this method has
            // returned.
            maskGenerator.RebuildMaskTexture(WorldStateService.GetGenerationModel().size).Forget();
        }

        private void TurnOnMesh()
        {
            meshRenderer.enabled = true;
        }

        private void OnDestroy()
        {
            if (materialInstance != null)
            {
                Destroy(materialInstance);
            }
        }
    }
}
