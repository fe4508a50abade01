/*
 * Holds a named, inspector-editable pair of movement speed and animation multiplier.
 */
using System;

namespace GalraLio.MyGym.View.WaypointsWalker {
    [Serializable]
    public class MovementSpeeds {
    	public string name;
    	public float moveSpeed = 1.0f;
    	public float animMultiplier = 1.0f;
    }
}
