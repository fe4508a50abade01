using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Actions
{
    /// <summary>
    /// World position of an actor plus a shift, following the actor along X and Z only where
    /// asked (an untracked axis keeps the value it had when made). With allowUpdate off it stays
    /// where it was.
    /// </summary>
    public class ActorPositionWorldPositionProvider<TId> : IWorldPositionProvider
    {
        private readonly IActor<TId> actor;
        private readonly Vector3 shift;
        private readonly bool shouldTrackX;
        private readonly bool shouldTrackZ;
        private readonly Vector3 initial;
        private Vector3 cached;
        private bool updating = true;

        public bool enabled { get; set; } = true;

        public ActorPositionWorldPositionProvider(IActor<TId> actor, Vector3 shift = default, bool shouldTrackX = true, bool shouldTrackZ = true)
        {
            this.actor = actor;
            this.shift = shift;
            this.shouldTrackX = shouldTrackX;
            this.shouldTrackZ = shouldTrackZ;
            initial = actor.position + shift;
            cached = initial;
        }

        public bool allowUpdate
        {
            get { return updating; }
            set
            {
                if (updating && !value)
                    cached = Current();
                updating = value;
            }
        }

        public Vector3 GetWorldPosition() => updating ? Current() : cached;

        private Vector3 Current()
        {
            var p = actor.position + shift;
            return new Vector3(shouldTrackX ? p.x : initial.x, p.y, shouldTrackZ ? p.z : initial.z);
        }
    }
}
