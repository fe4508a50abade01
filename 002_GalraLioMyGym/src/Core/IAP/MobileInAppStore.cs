namespace GalraLio.MyGym.Core.IAP
{
    /// <summary>
    /// A device store: receipts are checked on the device with the platform's validator before
    /// they go to the server.
    /// </summary>
    public abstract class MobileInAppStore : IAPManager
    {
        private IValidator localValidator;

        protected abstract IValidator CreateLocalValidator();

        protected override bool ValidatePurchaseLocal(string receipt, string id)
        {
            if (localValidator == null)
                localValidator = CreateLocalValidator();
            return localValidator.Validate(receipt, id);
        }
    }
}
