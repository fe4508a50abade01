using System.Linq;
using UnityEngine.Purchasing.Security;

namespace GalraLio.MyGym.Core.IAP
{
    /// <summary>
    /// Validates receipts with the store's signature check: valid only when the signature holds and
    /// the receipt contains a purchase of the product; any error refuses the receipt.
    /// </summary>
    public class CrossPlatformValidatorWrapper : IValidator
    {
        private readonly CrossPlatformValidator validator;

        public CrossPlatformValidatorWrapper(CrossPlatformValidator validator)
        {
            this.validator = validator;
        }

        public bool Validate(string receipt, string productId)
        {
            try
            {
                var purchases = validator.Validate(receipt);
                return purchases != null && purchases.Any(p => p.productID == productId);
            }
            catch (System.Exception e)
            {
                Debug.LogWarning($"Receipt for {productId} refused: {e.Message}");
                return false;
            }
        }
    }
}
