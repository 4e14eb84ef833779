/*
 * Writes the serialized fields under To Animate into an icon's material every frame. In play mode,
 * Start gives the icon its own copy of the assigned material, and OnDestroy destroys that copy.
 * While the optional button is not interactable, the icon shows the greyscale material and no
 * values are written. ExecuteInEditMode lets the same Update preview the values in the editor when
 * executeInEditor is set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD
{
    [ExecuteInEditMode]
    public class UIGlowButtonAnimator : MB
    {
        [Header("References")]
        [SerializeField] private Animator animator;
        [SerializeField] private Image icon;
        [SerializeField] private Material material;
        
        [Header("References Optional")]
        [SerializeField] private Button button;

        [Header("To Animate")] 
        [SerializeField] private Color Color;
        [SerializeField, Range(0.1f, 20f)] private float Fill;
        [SerializeField] private Texture2D Textured2D;
        [SerializeField] private Vector2 BlinkPosition;
        [SerializeField, Range(0, 1)] private float BlinkOpacity;
        [SerializeField, Range(0f, 1f)] private float LightOpacity;
        [SerializeField, Range(0f, 1f)] private float Zoom;
        [SerializeField, Range(0f, 1f)] private float Opacity;
        [SerializeField] private bool executeInEditor;

        private Material IconMaterial => icon.material;
        private Material spawnedMaterial;
        private bool hasToCleanMaterial;

        void Start()
        {
            // Edit mode skips the copy, so editor previews write into whatever material the icon
            // already has.
            if (!Application.isPlaying) return;
            
            spawnedMaterial = Instantiate(material);
            icon.material = spawnedMaterial;
            hasToCleanMaterial = true;
        }

        private void OnDestroy()
        {
            if (hasToCleanMaterial)
            {
                spawnedMaterial.Destroy();
            }
        }

        void Update()
        {
            if (icon == null) return;
            if (!Application.isPlaying && !executeInEditor) return;
            // Checked every frame, so the icon goes back to its own copy as soon as the button is
            // interactable again.
            if (Application.isPlaying && button != null)
            {
                if (!button.interactable)
                {
                    icon.material = Prefabs.UIGreyscaleMaterial;
                    return;
                }

                icon.material = spawnedMaterial;
            }

            // These property names are the material's own identifiers and have to match its shader
            // exactly.
            IconMaterial.SetColor("Color_90C850", Color);
            IconMaterial.SetFloat("Vector1_290AC17F", Fill);
            IconMaterial.SetTexture("_MainTex", Textured2D);
            IconMaterial.SetVector("Vector2_D41FAE06", BlinkPosition);
            IconMaterial.SetFloat("Vector1_7E973476", BlinkOpacity);
            IconMaterial.SetFloat("Vector1_C4B9D6DD", LightOpacity);
            IconMaterial.SetFloat("Vector1_B271E558", Zoom);
            IconMaterial.SetFloat("Vector1_6DD7DE9E", Opacity);
        }

        public void Blink()
        {
            animator.SetTrigger("Blink");
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(animator, out animator);
            this.EnsureComponent(icon, out icon, "Season/Mask/Icon");
        }
    }
}
