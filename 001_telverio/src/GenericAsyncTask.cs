using System;
using System.Threading.Tasks;

namespace telverio
{
	/// <summary>
	/// Runs work on a pool thread, then hands its result to done; the done calls of all tasks run
	/// one at a time.
	/// </summary>
	public class GenericAsyncTask
	{
		private static readonly object doneLock = new object();
		private readonly Func<string, object> work;
		private readonly Action<object> done;

		public GenericAsyncTask(Func<string, object> work, Action<object> done)
		{
			this.work = work;
			this.done = done;
		}

		public void Execute(string param)
		{
			Task.Run(() => {
				object result = work(param);
				lock (doneLock)
				{
					done(result);
				}
			});
		}
	}
}
