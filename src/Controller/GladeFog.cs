/*
 * Draws the fog mesh over one glade. SetUp stores the glade state, chooses a material and builds
 * the mesh from the glade's fields. The event subscriptions compare each incoming state with the
 * stored one, so only this glade's events apply. A reveal destroys the fog, the start of a reward
 * chase swaps in the chase material, and the end of the chase restores the blackboard's fog
 * material.
 */
using Rendania.Model.State;
using Rendania.View.Utils;
using UniRx;
using UnityEngine;

namespace Rendania.Controller
{
    public class GladeFog : GameMB
    {
        [SerializeField] private MeshGridShapeGenerator generator;
        [SerializeField] private MeshRenderer mesh;
        private GladeState state;

        void Start()
        {
            PrepareForEvents();
        }

        private void PrepareForEvents()
        {
            GameMB.GladesService.OnGladeRevealed
                .Where(IsGladeMatching)
                .Subscribe(OnGladRevealed)
                .AddTo(this);

            GameMB.GameBlackboardService.OnRewardChaseStarted.Where(IsGladeMatching)
                .Subscribe(_ => OnRewardChaseStarted())
                .AddTo(this);
            
            GameMB.GameBlackboardService.OnRewardChaseEnded.Where(IsGladeMatching)
                .Subscribe(_ => OnRewardChaseEnded())
                .AddTo(this);
        }

        public void SetUp(GladeState state)
        {
            this.state = state;
            // The material and size offset must be set on the generator before Create builds the
            // mesh.
            AdjustGenerator();
            CreateMesh();
            SetActive(true);
        }

        private void CreateMesh()
        {
            generator.Create(state.fields);
        }

        private void AdjustGenerator()
        {
            generator.SetMaterial(GetMaterial());
            generator.SetSizeOffset(GameMB.BiomeService.Graphics.gladesFogOffset);
        }

        private Material GetMaterial()
        {
            // A glade already flagged with a reward chase starts with the chase material rather
            // than the blackboard's current fog material.
            if (!state.hasRewardChase)
                return GameMB.GameBlackboardService.GladesFogMaterial.Value;

            return GameMB.BiomeService.Graphics.rewardChaseGladeFogMaterial;
        }

        private void OnGladRevealed(GladeState glade)
        {
            Destroy();
        }

        private void OnRewardChaseStarted()
        {
            mesh.sharedMaterial = GameMB.BiomeService.Graphics.rewardChaseGladeFogMaterial;
        }
        
        private void OnRewardChaseEnded()
        {
            mesh.material = GameMB.GameBlackboardService.GladesFogMaterial.Value;
        }

        /// <summary>
        /// Used as the filter for all three event streams. Before SetUp the stored state is null.
        /// </summary>
        private bool IsGladeMatching(GladeState state) => this.state == state;

        private void EditorSetUp()
        {
            this.EnsureComponent(generator, out generator);
            this.EnsureComponent(mesh, out mesh);
        }
    }
}
