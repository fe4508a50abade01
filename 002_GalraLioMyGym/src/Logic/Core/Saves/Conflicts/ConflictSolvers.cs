using System.Threading.Tasks;
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Logic.Core.Saves.Data;

namespace GalraLio.MyGym.Logic.Core.Saves.Conflicts
{
    public enum ConflictSolveStatus
    {
        Solved,
        NotSolved,
        BothEmpty,
        BothCorrupted,
    }

    /// <summary>
    /// Chooses between the device and the server save without asking the player.
    /// </summary>
    public interface IAutoConflictSolver
    {
        ConflictSolveResult Solve(SaveData local, SaveData remote);
    }

    /// <summary>
    /// Lets the player choose between the device and the server save.
    /// </summary>
    public interface IManualConflictSolver
    {
        Task<SaveData> Solve(SaveData local, SaveData remote);
    }

    /// <summary>
    /// Settles a social account whose server profile differs from this device's; conflictedSave is
    /// that profile's save in Base64.
    /// </summary>
    public interface ISocialConflictSolver
    {
        Task<bool> SolveSocialConflict(SocialNetworkType conflictedSocialNetwork, string conflictedSave, string idInNetwork);
    }
}
