namespace GalraLio.MyGym.Logic.Rewards
{
    public enum RewardType
    {
        Currency,
        Exp,
        Resources,
        Style,
        CareerExp,
    }
}
