namespace GalraLio.MyGym.Data.Sport
{
    /// <summary>
    /// Saved record of a sport shop item stack on cooldown, kept by item id in the sport shop
    /// save; nothing reads it back yet.
    /// </summary>
    public class CooldownStackInfo
    {
    }
}
