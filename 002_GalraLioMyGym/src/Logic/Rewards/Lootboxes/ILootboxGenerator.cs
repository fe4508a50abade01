namespace GalraLio.MyGym.Logic.Rewards.Lootboxes
{
    public interface ILootboxGenerator
    {
        T Create<T>(bool withMaxPrize) where T : Lootbox, new();
    }
}
