/*
 * Gives the scene runtime copies of the glades fog, deep forest fog and cloud materials, and
 * drives their shader colors from inspector values. Start waits until BiomeService finishes
 * loading before it runs SetUp. SetUp clones the materials, taking the glades fog from the biome's
 * graphics, and publishes the copies on GameBlackboardService. Update then writes the serialized
 * colors and balance into the copies each frame, and OnDisable destroys them.
 */
using UnityEngine;

namespace Rendania.View.Cameras
{
    public class FogAnimator : GameMB
    {
        [Header("References")]
        [SerializeField] Material cloudsMaterial;
        [SerializeField] Material deepForestFogMaterial;
        [SerializeField] Material GladesFogMaterial;

        [Header("To Animate")]
        [SerializeField] Color CloudsColor1;
        [SerializeField] Color CloudsColor2;
        [SerializeField] Color GladesFog1;
        [SerializeField] Color GladesFog2;
        [SerializeField] float GladesFogColorBalance;

        Material gladesFog;
        Material deepForestFog;
        Material clouds;

        void Start()
        {
            BiomeService.AddLoadingCallback(SetUp);
        }

        void SetUp()
        {
            CreateMaterials();
            AssignRefs();
        }

        void CreateMaterials()
        {
            // Instantiate copies the material, so the per-frame SetColor calls in Update change
            // only these copies and never the shared asset.
            gladesFog = Instantiate(BiomeService.Graphics.gladesDefaultFogMaterial);
            deepForestFog = Instantiate(deepForestFogMaterial);
            clouds = Instantiate(cloudsMaterial);
        }

        void AssignRefs()
        {
            GameBlackboardService.GladesFogMaterial.Value = gladesFog;
            GameBlackboardService.DeepForestFogMaterial.Value = deepForestFog;
            GameBlackboardService.CloudsMaterial.Value = clouds;
        }

        void OnDisable()
        {
            DestroyMaterials();
        }

        void DestroyMaterials()
        {
            // The null checks cover the component being disabled before SetUp ever created the
            // copies.
            if (gladesFog != null)
                Destroy(gladesFog);
            if (deepForestFog != null)
                Destroy(deepForestFog);
            if (clouds != null)
                Destroy(clouds);
        }

        void Update()
        {
            // clouds stays null until SetUp runs, so this skips every frame before biome loading
            // completes.
            if (clouds == null)
                return;

            clouds.SetColor("Color_DF25404", CloudsColor1);
            clouds.SetColor("Color_568AA749", CloudsColor2);
            gladesFog.SetColor("Color_44E12C8B", GladesFog1);
            gladesFog.SetColor("Color_1", GladesFog2);
            gladesFog.SetFloat("_Color_Balance", GladesFogColorBalance);
        }
    }
}
