namespace GalraLio.MyGym.Data
{
    /// <summary>
    /// One storage tier: its capacity and the resources the upgrade to it costs.
    /// </summary>
    public class StorageCapacity
    {
        public int capacity;
        public int resource_1;
        public int resource_2;
        public int resource_3;
        public int resource_4;
    }

    /// <summary>
    /// Style level reached at stylePoints points; rows ascend by points.
    /// </summary>
    public class StyleCapacity
    {
        public int level;
        public int stylePoints;
    }

    /// <summary>
    /// Room visitor capacity from a style level on; rows ascend by level.
    /// </summary>
    public class CapacityLevels
    {
        public int level;
        public int capacity;
    }

    /// <summary>
    /// Price in bucks of one unit of a resource, keyed by the resource id.
    /// </summary>
    public class ResourceShopInfo
    {
        public string id;
        public int bucks;
    }
}
