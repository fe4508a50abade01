namespace GalraLio.MyGym.Modules.Xmas.Tutorial
{
    /// <summary>
    /// How far the friends-gifts tutorial has gone this session. The stage starts as Initial and
    /// XmasLogic restores it from finished tutorials when it is still BeforeCreateGift: both names
    /// mean the same starting stage.
    /// </summary>
    public enum FriendsGiftsTutorialStage
    {
        Initial,
        BeforeCreateGift = Initial,
        InitialPartComplete,
        DemoModePartComplete,
    }
}
