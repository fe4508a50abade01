using System;
using Friends = GalraLio.MyGym.Core.Network.Friends;

namespace GalraLio.MyGym.Logic.Rooms
{
    /// <summary>
    /// Holds the owner of the gym currently being shown.
    /// </summary>
    public class GymOwner
    {
        [Inject]
        public Logic.Core.Game Game { get; set; }

        Friends.Player currentOwner;

        /// <summary>
        /// HasOwner is true exactly outside main mode, since Owner throws in main mode. An owner can only
        /// be read outside main mode.
        /// </summary>
        public bool HasOwner { get { return !Game.IsInMainMode; } }

        public Friends.Player Owner
        {
            get
            {
                if (Game.IsInMainMode)
                {
                    throw new Exception("Getting Gym's Owner in main mode not supported yet");
                }
                return currentOwner;
            }
            // The setter does not check the mode, so a value set in main mode can only be read
            // after main mode is left.
            set
            {
                currentOwner = value;
            }
        }
    }
}
