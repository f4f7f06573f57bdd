// Stand-in for Android's android.os Looper and Handler: one UI thread runs the posted work in order.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Android.OS
{
	public class Looper : Java.Lang.Object
	{
		private static readonly Looper main = new Looper();
		private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
		private Thread thread;
		private int unfinished;

		public static Looper MainLooper {
			get { return main; }
		}

		/// <summary>Stand-in: how much posted work has not finished running.</summary>
		public int PendingCount {
			get { return Volatile.Read(ref unfinished); }
		}

		/// <summary>Whether the calling thread is the one running this looper.</summary>
		public bool IsCurrentThread {
			get { return thread == Thread.CurrentThread; }
		}

		internal void Post(Action action)
		{
			try
			{
				Interlocked.Increment(ref unfinished);
				queue.Add(() => {
					try
					{
						action();
					}
					finally
					{
						Interlocked.Decrement(ref unfinished);
					}
				});
			}
			catch (InvalidOperationException)
			{
				// The looper has quit: the work is dropped, as Android drops it.
			}
		}

		/// <summary>Runs the posted work on the calling thread, which becomes the UI thread, until Quit.</summary>
		public static void Loop()
		{
			main.thread = Thread.CurrentThread;
			SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext());
			foreach (Action action in main.queue.GetConsumingEnumerable())
			{
				action();
			}
		}

		/// <summary>Runs the work posted so far on the calling thread, which becomes the UI thread.</summary>
		public static void RunPending()
		{
			main.thread = Thread.CurrentThread;
			Action action;
			while (main.queue.TryTake(out action))
			{
				action();
			}
		}

		public void Quit()
		{
			queue.CompleteAdding();
		}
	}

	/// <summary>Async continuations of the UI thread come back to it through its looper.</summary>
	internal class LooperSynchronizationContext : SynchronizationContext
	{
		public override void Post(SendOrPostCallback d, object state)
		{
			Looper.MainLooper.Post(() => d(state));
		}

		public override void Send(SendOrPostCallback d, object state)
		{
			if (Looper.MainLooper.IsCurrentThread)
			{
				d(state);
				return;
			}
			using (var done = new ManualResetEventSlim())
			{
				Looper.MainLooper.Post(() => { try { d(state); } finally { done.Set(); } });
				done.Wait();
			}
		}

		public override SynchronizationContext CreateCopy()
		{
			return this;
		}
	}

	public class Handler : Java.Lang.Object
	{
		public Handler() {}

		public Handler(Looper looper) {}

		public bool Post(Action action)
		{
			Looper.MainLooper.Post(action);
			return true;
		}
	}

	public class Bundle : Java.Lang.Object
	{
	}
}
