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

		public static Looper MainLooper {
			get { return main; }
		}

		/// <summary>Whether the calling thread is the one running this looper.</summary>
		public bool IsCurrentThread {
			get { return thread == Thread.CurrentThread; }
		}

		internal void Post(Action action)
		{
			queue.Add(action);
		}

		/// <summary>Runs the posted work on the calling thread, which becomes the UI thread, until Quit.</summary>
		public static void Loop()
		{
			main.thread = Thread.CurrentThread;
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

	public interface IBinder
	{
	}
}
