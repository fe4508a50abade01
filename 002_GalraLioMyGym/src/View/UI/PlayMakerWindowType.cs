namespace GalraLio.MyGym.View.UI
{
    /// <summary>
    /// Window identifiers as PlayMaker actions and tutorial steps name them in the editor;
    /// PlayMakerWindowsHelper maps each to its window type.
    /// </summary>
    public enum PlayMakerWindowType
    {
        Shop,
        DailyQuests,
        XShop,
        FriendsList,
        SportsmenAgency,
        LinaModalHint,
        LinaHint,
        WheelOfFortneView,
        Welcome,
        Bank,
        HQ,
        Trainers,
        BuyWithResources,
        LootboxOpening,
        EventMapWindow,
        CareeristWindow,
    }
}
