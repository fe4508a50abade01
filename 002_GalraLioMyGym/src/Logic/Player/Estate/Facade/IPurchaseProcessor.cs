using System.Threading.Tasks;
using UnityEngine.Purchasing;

namespace GalraLio.MyGym.Logic.Player.Estate.Facade
{
    /// <summary>
    /// Completes a store purchase: gives what was bought and tells whether it went through.
    /// </summary>
    public interface IPurchaseProcessor
    {
        Task<bool> ProcessInAppPurchase(Product product, string storeId);
    }
}
