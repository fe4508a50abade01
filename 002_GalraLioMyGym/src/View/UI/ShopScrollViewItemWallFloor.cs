using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI
{
    /// <summary>
    /// Preview of a wall paint or floor tile: a wall image and a floor image, each shown only when
    /// it has a sprite.
    /// </summary>
    public class ShopScrollViewItemWallFloor : MonoBehaviour
    {
        public Image wall;
        public Image floor;

        public void SetSprites(Sprite wallSprite, Sprite floorSprite)
        {
            Set(wall, wallSprite);
            Set(floor, floorSprite);
        }

        private static void Set(Image image, Sprite sprite)
        {
            if (image == null)
                return;
            image.sprite = sprite;
            image.gameObject.SetActive(sprite != null);
        }
    }
}
