/*
 * Handles skipping a timer. Given skip settings and the time left, it reports the skip mode and
 * its cost, and attempts the skip asynchronously, tagging the attempt with a context string.
 */
using System.Threading.Tasks;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.Logic.Common.SkipLogic.Strategies
{
    public interface ISkipStrategy
    {
        Task<SkipResult> TrySkipAsync(ISkipSettings skipSettings, float timeLeft, string contextTag);
        SkipMode GetSkipMode(ISkipSettings skipSettings, float timeLeft);
        ItemPrice GetSkipCost(ISkipSettings skipSettings, float timeLeft);
    }
}
