/*
 * Assigns a sprite to a renderer and rescales the renderer's transform so sprites with different
 * pixels-per-unit appear at targetSize.
 */
using UnityEngine;


namespace Rendania.Characters.Villagers
{
    public class SpriteSizeAdjuster : MB
    {
        [SerializeField] SpriteRenderer spriteRenderer;

        [SerializeField] Vector2 targetSize = new Vector2(0.35f, 0.35f);
        
        
        public void SetSprite(Sprite sprite)
        {
            spriteRenderer.sprite = sprite;
            AdjustSize();
        }


        void AdjustSize()
        {
            // A sprite at 200 pixels per unit gives a factor of 2, so the default target becomes a
            // scale of 0.7 by 0.7. A null sprite cannot be sized here.
            var ppu = spriteRenderer.sprite.pixelsPerUnit / 100f; // Compensates pixels per unit of the sprite
            spriteRenderer.transform.localScale = new Vector3(targetSize.x * ppu, targetSize.y * ppu, 1);
        }


        void SetUp()
        {
            EnsureComponent(spriteRenderer, out spriteRenderer);
        }
    }
}
