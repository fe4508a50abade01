using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.View.Actions;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Windows
{
    /// <summary>The background picture the unlock window shows for a room.</summary>
    public interface IUnlockImageProvider
    {
        LazyImageContainer GetImageFor(RoomType room);
    }

    /// <summary>
    /// Unlock pictures from Resources: "UI/UnlockImages/&lt;room&gt;_small" at once and
    /// "UI/UnlockImages/&lt;room&gt;" in full when asked for.
    /// </summary>
    public class UnlockImageProvider : IUnlockImageProvider
    {
        private const string Folder = "UI/UnlockImages/";

        public LazyImageContainer GetImageFor(RoomType room)
        {
            var name = room.ToString();
            return new LazyImageContainer(Resources.Load<Sprite>(Folder + name + "_small"), new LazyLoadSprite(Folder + name));
        }
    }
}
