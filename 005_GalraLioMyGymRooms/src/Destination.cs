using System;

namespace GalraLio.MyGym.Rooms
{
    /// <summary>
    /// Where a character is sent. The multiplier scales how close it must get; a dynamic
    /// destination can move while the character walks to it.
    /// </summary>
    [Serializable]
    public abstract class Destination
    {
        public virtual float DistanceMultiplier { get; }

        public virtual bool IsDynamic => false;

        protected Destination(float distanceMultiplier)
        {
            DistanceMultiplier = distanceMultiplier;
        }
    }
}
