using System.Threading.Tasks;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.Logic.Common.SkipLogic
{
    /// <summary>
    /// A timer the player can skip; SkipCost is null when the skip is free.
    /// </summary>
    public interface ISkippable : ITimedProcess
    {
        SkipMode SkipMode { get; }
        ISkipSettings SkipSettings { get; }
        ItemPrice SkipCost { get; }
        Task<SkipResult> TrySkipAsync(ISkipSettings customSettings = null);
    }
}
