using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Actions
{
    /// <summary>An amount of one storable, as an icon shows it.</summary>
    public struct StorageItemInfo
    {
        public StorableType type;
        public int count;

        public StorageItemInfo(StorableType type, int count)
        {
            this.type = type;
            this.count = count;
        }
    }
}
