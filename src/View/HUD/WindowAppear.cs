/*
 * Copies a colour, texture and opacity from serialized fields into an icon's material every frame,
 * in edit mode too because of ExecuteInEditMode. Start replaces the icon's material with a copy of
 * the assigned one, and OnDestroy destroys the icon's current material once Start has run.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD
{
    [ExecuteInEditMode]
    public class WindowAppear : MB
    {
        [Header("References")]
        [SerializeField] private Animator animator;
        [SerializeField] private Image icon;
        [SerializeField] private Material material;

        [Header("To Animate")] 
        [SerializeField] private Color Color;
        [SerializeField] private Texture2D Textured2D;
        [SerializeField, Range(0f, 1f)] private float Opacity;

        private Material IconMaterial => icon.material;
        private bool hasToCleanMaterial;
        
        void Start()
        {
            // Start has no isPlaying check, so the copy is made in edit mode as well as in play
            // mode.
            icon.material = Instantiate(material);
            hasToCleanMaterial = true;
        }

        private void OnDestroy()
        {
            if (hasToCleanMaterial)
            {
                icon.material.Destroy();
            }
        }

        void Update()
        {
            if (icon == null) return;

            IconMaterial.SetColor("Color_D3C3AEFA", Color);
            IconMaterial.SetTexture("_MainTex", Textured2D);
            IconMaterial.SetFloat("Vector1_F6536C9", Opacity);
        }
        
        private void EditorSetUp()
        {
            this.EnsureComponent(animator, out animator);
            this.EnsureComponent(icon, out icon, "Season/Mask/Icon");
        }
    }
}
