using UnityEngine;

namespace GalraLio.Shared.Utils
{
    /// <summary>
    /// Draws one sprite repeated over the object's surface (a wall); the sprite is shown by the
    /// object's SpriteRenderer when it has one.
    /// </summary>
    public class TiledSpriteRenderer : MonoBehaviour
    {
        public Sprite sprite { get; private set; }

        public void SetSprite(Sprite value)
        {
            sprite = value;
            var spriteRenderer = GetComponent<SpriteRenderer>();
            if (spriteRenderer != null) spriteRenderer.sprite = value;
        }
    }
}
