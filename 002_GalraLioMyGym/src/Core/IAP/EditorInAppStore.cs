/*
 * Editor variant of the IAP manager that skips real store checks. Local validation always passes
 * and receipt dumping does nothing. Online validation runs only when
 * CoreDebugHacks.iapDoOnlineValidationInEditor is set, optionally after a confirm dialog;
 * otherwise the product goes to AddDelayedPurchase.
 */
using System.IO;
using System.Threading.Tasks;
using GalraLio.MyGym.View.UI;
using UnityEngine.Purchasing;

namespace GalraLio.MyGym.Core.IAP
{
    public class EditorInAppStore : IAPManager
    {
        [Inject]
        public IModalConfirmWindow ModalConfirmWindow { get; set; }

        /// <summary>
        /// When editor online validation is on, the receipt is replaced with the contents of
        /// Debug/IAP/TestReceipt_&lt;StoreName&gt;.json under Application.dataPath. A read failure
        /// returns false so the purchase is not processed; every other case returns true, leaving
        /// the receipt as it was.
        /// </summary>
        protected override bool TryUseDebugReceipt(ref string receipt)
        {
            if (CoreDebugHacks.iapDoOnlineValidationInEditor && UnityEngine.Application.isEditor)
            {
                string path = UnityEngine.Application.dataPath + "/Debug/IAP/TestReceipt_"+StoreName+".json";
                path = path.Replace('/', Path.DirectorySeparatorChar);
                try
                {
                    using (var reader = File.OpenText(path))
                        receipt = reader.ReadToEnd();
                }
                catch (System.Exception)
                {
                    Debug.LogWarning("Failed to read Debug receipt file, purchase will not be processed.");
                    return false;
                }
            }
            return true;
        }

        protected override void DumpProductReceipt(Product product)
        {
        }

        protected override async Task ValidatePurchaseOnline(string receipt, string id, Product product)
        {
            if (CoreDebugHacks.iapDoOnlineValidationInEditor)
            {
                bool validate = true;
                if (CoreDebugHacks.iapConfirmReceiptValidation)
                {
                    validate = await ModalConfirmWindow.QueueModalConfirmMessageAsync(
                        "Online Receipt validation Debug",
                        $"Send receipt for product purchase '{product.definition.storeSpecificId}' for online validation or leave product in pending state?", true, "Send", "Leave");
                }
                // Choosing "Leave" skips the request, so the purchase stays pending.
                if (validate)
                    await SendVerificationRequest(receipt, product);
            }
            else
                AddDelayedPurchase(product);

        }

        protected override bool ValidatePurchaseLocal(string receipt, string id)
        {
            return true;
        }
    }
}
