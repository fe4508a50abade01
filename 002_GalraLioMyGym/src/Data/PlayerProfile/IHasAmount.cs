namespace GalraLio.MyGym.Data.PlayerProfile
{
    /// <summary>
    /// Anything counted by a whole amount: a currency or a stored resource.
    /// </summary>
    public interface IHasAmount
    {
        int Amount { get; }
    }
}
