namespace GalraLio.MyGym.Core.IAP
{
    /// <summary>
    /// Checks a purchase receipt on the device; true only when the receipt is valid for the product.
    /// </summary>
    public interface IValidator
    {
        bool Validate(string receipt, string productId);
    }
}
