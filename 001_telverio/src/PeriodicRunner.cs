using System;
using System.Threading;
using System.Threading.Tasks;

namespace telverio
{
	public static class PeriodicRunner
	{
		/// <summary>
		/// Runs the action after dueTime, then every interval, on the caller's context (the UI
		/// thread), until the token is cancelled; cancelling ends the loop quietly.
		/// </summary>
		public static async Task DoPeriodicWorkAsync(Action action, TimeSpan dueTime, TimeSpan interval, CancellationToken token)
		{
			try
			{
				await Task.Delay(dueTime, token);
				while (!token.IsCancellationRequested)
				{
					action();
					await Task.Delay(interval, token);
				}
			}
			catch (TaskCanceledException)
			{
			}
		}
	}
}
