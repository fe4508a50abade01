/*
 * Holds mutable static switches for assertion behaviour and for dumping and validating in-app
 * purchase receipts.
 */
namespace GalraLio.MyGym.Core
{
	public static class CoreDebugHacks
	{
		public static bool assertRaisesException = true;

		public static bool iapDumpProductReceipt = false;

		public static bool iapConfirmReceiptValidation = false;

		public static bool iapDoOnlineValidationInEditor = false;
	}
}
