namespace GalraLio.MyGym.Data.Quests.SportQuest
{
    /// <summary>
    /// Kinds of sport quest reward; rewards are listed in this order.
    /// </summary>
    public enum SportQuestRewardType
    {
        Coin,
        Experience,
        Fitbucks,
        Platinum,
        FitPoints,
        Resource,
    }
}
