namespace GalraLio.MyGym.Logic.Analytics
{
    /// <summary>
    /// What a transaction was for, as analytics label it.
    /// </summary>
    public static class TransactionSubject
    {
        public const string JuiceBar = "JuiceBar";
    }

    /// <summary>
    /// Where an upgrade or gain happened, as analytics label it.
    /// </summary>
    public static class UpgradeEventPlaceProducer
    {
        public static string FromRoom(string roomName) => roomName;
    }
}
