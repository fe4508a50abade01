namespace GalraLio.MyGym.Logic.Rewards.Lootboxes
{
    public enum LootboxType
    {
        Small,
        Medium,
        Big,
    }
}
