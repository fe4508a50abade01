/*
 * Guesses a sprite's pivot from a BoxCollider2D that it adds to the object, mapping the signs of
 * the collider's offset to a SpriteAlignment.
 */
namespace GalraLio.MyGym.View {
	using UnityEngine;

public static class SpritePivotAlignment {
	
    public static SpriteAlignment GetSpriteAlignment(GameObject SpriteObject) {
        // The offset is read as the vector from the pivot to the box centre. A top-left pivot
        // gives x > 0 and y < 0, which maps to TopLeft. The added collider stays on the object.
        BoxCollider2D spriteBoxCollider = SpriteObject.AddComponent<BoxCollider2D>();
        float XCord = spriteBoxCollider.offset.x; 
        float YCord = spriteBoxCollider.offset.y;
        if (XCord > 0 && YCord < 0) {
            return SpriteAlignment.TopLeft;
        }
        else if (XCord < 0 && YCord < 0){
            return SpriteAlignment.TopRight;
        }

        else if(XCord == 0 && YCord < 0){
            return SpriteAlignment.TopCenter;
        }

        else if(XCord > 0 && YCord == 0){
            return SpriteAlignment.LeftCenter;
        }

        else if(XCord < 0 && YCord == 0){
            return SpriteAlignment.RightCenter;
        }

        else if(XCord > 0 && YCord > 0){
            return SpriteAlignment.BottomLeft;
        }

        else if(XCord < 0 && YCord > 0){
            return SpriteAlignment.BottomRight;
        }

        else if(XCord == 0 && YCord > 0){
            return SpriteAlignment.BottomCenter;
        }
        else if(XCord == 0 && YCord == 0){
            return SpriteAlignment.Center;
        }

        // This is reached only when an offset is NaN, since every sign combination is handled
        // above.
        return SpriteAlignment.Custom;

    }
}
}
