namespace GalraLio.MyGym.Data.Sport
{
    /// <summary>
    /// One sport club level: its sportsmen capacity and the resources the upgrade to it costs.
    /// </summary>
    public class SportsmenStorageCapacity
    {
        public int capacity;
        public int resource_1;
        public int resource_2;
        public int resource_3;
        public int resource_4;
    }
}
