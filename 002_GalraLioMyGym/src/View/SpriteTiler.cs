/*
 * Replaces a sprite with a grid of scaled copies that fill the same area, built once in Awake.
 * Tiles are placed leftward and downward from the object's position, which is why the pivot must
 * be top-right. The original renderer is then hidden.
 */
using UnityEngine;

namespace GalraLio.MyGym.View {

	[RequireComponent(typeof(SpriteRenderer))]
	public class SpriteTiler : MonoBehaviour {

		void Awake(){
			sprite = GetComponent<SpriteRenderer>();
			// The check adds a BoxCollider2D to this object and only logs on a mismatch; tiling
			// goes ahead anyway.
			if(!SpritePivotAlignment.GetSpriteAlignment(gameObject).Equals(SpriteAlignment.TopRight)){
				Debug.LogError("You forgot change the sprite pivot to Top Right.");
			}
            // Dividing the world bounds by the local scale gives the sprite's unscaled size.
            var spriteSize = new Vector2( sprite.bounds.size.x / transform.localScale.x,    
                                         sprite.bounds.size.y / transform.localScale.y);
            Vector3 localScale = new Vector3(1f, 1f, 1f);
            if( 0 != gridX ) {
                // gridX is the number of tiles across. Bounds 4 wide with gridX 4 give 1-unit
                // tiles, and with an unscaled width of 2 each tile is scaled 0.5. A gridX of 0
                // keeps unscaled, full-size tiles.
                float xTemp = sprite.bounds.size.x / gridX;
                localScale.x = xTemp / spriteSize.x;
                spriteSize.x = xTemp;
            }
            if( 0 != gridY) {
                float yTemp = sprite.bounds.size.y / gridY;
                localScale.y = yTemp / spriteSize.y;
                spriteSize.y = yTemp;
            }            
            var obj = new GameObject();
            var spriteRender = obj.AddComponent<SpriteRenderer>();
            obj.transform.position = transform.position;
            spriteRender.sprite = sprite.sprite;
            // Places tiles one step at a time while the offset is below the rounded bounds, so
            // 1-unit tiles over a width of 4 land at 0, 1, 2 and 3.
            for (int y=0; y*spriteSize.y<(int)Mathf.Round(sprite.bounds.size.y); y++) {
                for (int x=0; x*spriteSize.x<(int)Mathf.Round(sprite.bounds.size.x); x++) {
                    GameObject obj1 = Instantiate(obj) as GameObject;
                    obj1.transform.position = transform.position - new Vector3(spriteSize.x * x, spriteSize.y * y, 0);
                    obj1.transform.localScale = localScale;
                    obj1.transform.parent = transform;
                }
            }
            Destroy(obj);
            sprite.enabled = false;
        }

        public float gridX;
        public float gridY;
        private SpriteRenderer sprite;
    }
}
