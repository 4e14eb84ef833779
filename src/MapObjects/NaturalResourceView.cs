/*
 * Drives the look of a natural resource on the map. At setup it applies a random scale, offset and
 * optional yaw, and leaves the animator off until gathering starts. On depletion it plays a pooled
 * dust effect after a delay. It also toggles elements and shadows between covered and on-edge
 * states, and pushes a highlight colour through one reused MaterialPropertyBlock. Gathering is
 * tracked by a counter of active gatherers, so start and stop calls must be paired. The dust
 * instance taken from the pool is held until Dispose returns it.
 */
using Cysharp.Threading.Tasks;
using Rendania.View.Utils;
using UnityEngine;

namespace Rendania.MapObjects
{
    [RequireComponent(typeof(Animator))]
    public class NaturalResourceView : GameMB
    {
        /// <summary>
        /// Shader property that SetColor writes into every renderer's property block.
        /// </summary>
        private const string HighlightColorName = "EG_Tree_Highlight_Color";

        [SerializeField] private Transform toRotate;
        [SerializeField] private Transform uiParent;
        [SerializeField] private Animator animator;
        [SerializeField] private GameObject elements;

        [SerializeField] private MeshShadowController[] meshRenderers;

        [HeaderAttribute("Randomization")] [SerializeField] private bool randomRotation;
        [SerializeField] private float minScale = .9f;
        [SerializeField] private float maxScale = 1.1f;
        [SerializeField] private float minXPos = -0.1f;
        [SerializeField] private float maxXPos = 0.1f;
        [SerializeField] private float minZPos = -0.1f;
        [SerializeField] private float maxZPos = 0.1f;

        [HeaderAttribute("Dust FX")] 
        [SerializeField] private ParticleSystem dustPrefab;
        [SerializeField] private Vector3 dustLocalScale = new Vector3(1.25f, .8f, 1.25f);
        [SerializeField] private Vector3 dustPosition = new Vector3(.95f, 0, 0);
        [SerializeField] private float dustDelay = .3f;

        public Transform UIParent => uiParent;

        /// <summary>
        /// Active gatherers; the IsGathered flag stays set until this falls back to zero.
        /// </summary>
        int gatherers;
        /// <summary>
        /// Created on the first SetColor and reused for all renderers after that.
        /// </summary>
        MaterialPropertyBlock propBlock;
        /// <summary>
        /// Dust instance from the last ShowDepleted, kept so Dispose can hand it back to the pool.
        /// </summary>
        ParticleSystem dust;

        public void SetUp(Vector2Int field)
        {
            RandomizeView(field);
            SetUpAnimator();
        }

        /// <summary>
        /// The animator stays off from setup until the first ShowGatheringStarted enables it.
        /// </summary>
        void SetUpAnimator() => animator.enabled = false;

        void RandomizeView(Vector2Int field)
        {
            SetRandomScale();
            SetRandomPosition();
            SetRandomRotation();
        }

        void SetRandomScale()
        {
            var scale = Random.Range(minScale, maxScale);
            toRotate.localScale = new Vector3(scale, scale, scale);
        }

        void SetRandomPosition()
        {
            var xPos = Random.Range(minXPos, maxXPos);
            var zPos = Random.Range(minZPos, maxZPos);
            toRotate.localPosition = new Vector3(xPos, 0, zPos);
        }

        void SetRandomRotation()
        {
            if (!randomRotation) return;
            
            // Integer Random.Range excludes the upper bound, so the yaw is a whole degree from 0
            // to 359.
            var rot = Random.Range(0, 360);
            toRotate.localRotation = Quaternion.Euler(0, rot, 0);
        }

        public void ShowGatheringStarted()
        {
            gatherers++;
            animator.enabled = true;
            animator.SetBool("IsGathered", true);
        }
        
        public void ShowGatheringStopped()
        {
            // Once destroyed, the counter and animator are left untouched.
            if (Destroyed) return;

            gatherers--;
            // Only the last gatherer to stop clears the flag. With two gatherers, the first stop
            // leaves the count at 1 and the animation running; the animator itself stays enabled.
            if (gatherers == 0) animator.SetBool("IsGathered", false);
        }

        public void ShowDepleted()
        {
            animator.SetTrigger("Depleted");
            // Fire-and-forget: the Depleted trigger plays at once, and the dust follows dustDelay
            // seconds later.
            ShowDust().Forget();
        }

        async UniTask ShowDust()
        {
            // The delay is given the destroy token, tying the wait to this object's lifetime.
            await Tasks.DelaySec(dustDelay, GetDestroyToken());
            // Parenting under toRotate makes the dust inherit the randomized scale and offset. The
            // position and scale below are therefore local.
            dust = PoolService.Get(dustPrefab, toRotate);
            dust.transform.localPosition = dustPosition;
            dust.transform.localScale = dustLocalScale;
            dust.SetActive(true);
        }

        public void Show() => toRotate.SetActive(true);
        
        public void Hide() => toRotate.SetActive(false);

        public void ShowHighlight(NaturalResource resource)
        {
            // The highlight is published on the blackboard stream first; the sound is played only
            // once game services are loaded.
            GameBlackboardService.OnResourceHighlightRequested.OnNext(resource);
            if (GameServices.Loaded) MB.SoundsManager.PlaySoundEffect(Sounds.ResourceMarked);
        }

        public void HideHighlight(NaturalResource resource)
        {
            GameBlackboardService.OnResourceHighlightReleased.OnNext(resource);
            if (GameServices.Loaded) MB.SoundsManager.PlaySoundEffect(Sounds.ResourceUnmarked);
        }

        public void ShowAsCovered()
        {
            // Prefabs without an elements object skip both the covered and the on-edge change.
            if (elements == null) return;

            elements.SetActive(false);
            foreach (var c in meshRenderers) c.ForceNoShadows();
        }

        public void ShowAsOnEdge()
        {
            if (elements == null) return;

            elements.SetActive(true);
            foreach (var c in meshRenderers) c.AllowShadows();
        }

        public void SetColor(Color color)
        {
            // The renderer's current block is read first, so other properties already on it
            // survive the colour change.
            if (propBlock == null) propBlock = new MaterialPropertyBlock();
            foreach (var c in meshRenderers)
            {
                c.render.GetPropertyBlock(propBlock);
                propBlock.SetColor(HighlightColorName, color);
                c.render.SetPropertyBlock(propBlock);
            }
        }

        public void Dispose()
        {
            // Returned under the same prefab it was taken with; clearing the field makes a second
            // call do nothing.
            if (dust != null) PoolService.Return(dustPrefab, dust);
            dust = null;
        }

        public void EditorSetUp()
        {
            // Resolves the serialized references, using the given child paths for toRotate,
            // elements, uiParent and the mesh controllers.
            this.EnsureComponent(animator, out animator);
            this.EnsureComponent(toRotate, out toRotate, "Container/ToRotate");
            EnsureComponent(elements, out elements, "Container/ToRotate/Elements");
            this.EnsureComponent(uiParent, out uiParent, "UI");
            
            this.EnsureArray(meshRenderers, out meshRenderers, "Container/ToRotate");

            EditorSetUpMeshes();
        }
    }
}
