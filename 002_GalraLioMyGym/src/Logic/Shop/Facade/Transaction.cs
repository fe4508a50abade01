/*
 * A one-shot outcome that callers await through Wait and that the producer settles exactly once,
 * with success or failure.
 */
using System.Threading.Tasks;

namespace GalraLio.MyGym.Logic.Shop.Facade
{
	public class Transaction
	{
		private TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

		public bool IsFailed { get { return !IsSuccessful; } }
		/// <summary>
		/// Reading IsSuccessful or IsFailed before completion blocks the caller on Task.Result
		/// until a Complete method runs.
		/// </summary>
		public bool IsSuccessful { get { return tcs.Task.Result; } }

		public async Task Wait()
		{
			await tcs.Task;
		}

		/// <summary>
		/// SetResult throws if the task is already completed, so only one Complete call is allowed
		/// per transaction.
		/// </summary>
		public void CompleteSuccessfuly()
		{
			tcs.SetResult(true);
		}

		public void CompleteWithError()
		{
			tcs.SetResult(false);
		}
	}
}
