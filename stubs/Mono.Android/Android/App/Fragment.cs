// Stand-in for Android's android.app Fragment, FragmentManager and FragmentTransaction: a
// transaction runs on the UI thread after Commit, calls the fragment lifecycle and puts the
// fragment's view into its container; the back stack reverses transactions.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
	public class Fragment : Java.Lang.Object
	{
		internal int containerId;
		internal string tag;
		internal bool created;
		internal bool started;
		internal bool resumed;

		public Activity Activity { get; private set; }

		public View View { get; private set; }

		public Bundle Arguments { get; set; }

		public string Tag {
			get { return tag; }
		}

		public FragmentManager FragmentManager {
			get { return Activity != null ? Activity.FragmentManager : null; }
		}

		public Android.Content.Res.Resources Resources {
			get { return Activity.Resources; }
		}

		public string GetString(int resId)
		{
			return Activity.GetString(resId);
		}

		public virtual void OnAttach(Activity activity) {}

		public virtual void OnCreate(Bundle savedInstanceState) {}

		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return null;
		}

		public virtual void OnViewCreated(View view, Bundle savedInstanceState) {}

		public virtual void OnStart() {}

		public virtual void OnResume() {}

		public virtual void OnPause() {}

		public virtual void OnStop() {}

		public virtual void OnDestroyView() {}

		public virtual void OnDestroy() {}

		public virtual void OnDetach() {}

		public void StartActivity(Intent intent)
		{
			Activity.StartActivity(intent);
		}

		// The lifecycle as the fragment manager drives it.

		internal void PerformAttach(Activity activity)
		{
			Activity = activity;
			OnAttach(activity);
			if (!created)
			{
				created = true;
				OnCreate(null);
			}
		}

		internal void PerformCreateView(ViewGroup container)
		{
			View = OnCreateView(Activity.LayoutInflater, container, null);
			if (View != null && container != null)
				container.AddView(View);
			if (View != null)
				OnViewCreated(View, null);
		}

		internal void PerformStart()
		{
			if (started)
				return;
			started = true;
			OnStart();
		}

		internal void PerformResume()
		{
			if (resumed)
				return;
			resumed = true;
			OnResume();
		}

		internal void PerformPause()
		{
			if (!resumed)
				return;
			resumed = false;
			OnPause();
		}

		internal void PerformStop()
		{
			if (!started)
				return;
			started = false;
			OnStop();
		}

		internal void PerformDestroyView()
		{
			if (View == null)
				return;
			OnDestroyView();
			if (View.Parent != null)
				View.Parent.RemoveView(View);
			View = null;
		}

		internal void PerformDestroy()
		{
			PerformDestroyView();
			if (created)
			{
				created = false;
				OnDestroy();
			}
			OnDetach();
			Activity = null;
		}
	}

	public class FragmentManager : Java.Lang.Object
	{
		private readonly Activity activity;
		internal readonly List<Fragment> added = new List<Fragment>();
		private readonly List<FragmentTransaction> backStack = new List<FragmentTransaction>();
		private readonly List<FragmentTransaction> pending = new List<FragmentTransaction>();

		internal FragmentManager(Activity activity)
		{
			this.activity = activity;
		}

		public int BackStackEntryCount {
			get { return backStack.Count; }
		}

		public FragmentTransaction BeginTransaction()
		{
			return new FragmentTransaction(this);
		}

		public bool PopBackStackImmediate()
		{
			Execute();
			if (backStack.Count == 0)
				return false;
			FragmentTransaction last = backStack[backStack.Count - 1];
			backStack.RemoveAt(backStack.Count - 1);
			last.Reverse();
			return true;
		}

		/// <summary>With no name and Inclusive, as the app calls it: pops the whole back stack.</summary>
		public void PopBackStack(string name, PopBackStackFlags flags)
		{
			// The name and flags are ignored here and the whole stack is popped at once, whereas
			// Android pops only down to a named entry and does it asynchronously, after pending
			// transactions have run.
			while (PopBackStackImmediate())
			{
			}
		}

		internal void Enqueue(FragmentTransaction transaction)
		{
			pending.Add(transaction);
			new Handler(Looper.MainLooper).Post(() => Execute());
		}

		internal bool Execute()
		{
			if (pending.Count == 0)
				return false;
			var now = pending.ToList();
			pending.Clear();
			foreach (FragmentTransaction transaction in now)
			{
				transaction.Run();
				if (transaction.addToBackStack)
					backStack.Add(transaction);
			}
			return true;
		}

		internal void Dispatch(Action<Fragment> step)
		{
			foreach (Fragment f in added.ToList())
				step(f);
		}

		internal void AddFragment(Fragment fragment, int containerId, string tag)
		{
			fragment.containerId = containerId;
			if (tag != null)
				fragment.tag = tag;
			added.Add(fragment);
			fragment.PerformAttach(activity);
			ViewGroup container = containerId != 0 ? activity.FindViewById(containerId) as ViewGroup : null;
			fragment.PerformCreateView(container);
			if (activity.resumed || started)
			{
				fragment.PerformStart();
				fragment.PerformResume();
			}
		}

		private bool started {
			get { return !activity.destroyed && activity.resumed; }
		}

		/// <summary>Takes the fragment off the screen; with keep, it stays created to come back.</summary>
		internal void RemoveFragment(Fragment fragment, bool keep)
		{
			if (!added.Remove(fragment))
				return;
			fragment.PerformPause();
			fragment.PerformStop();
			if (keep)
				fragment.PerformDestroyView();
			else
				fragment.PerformDestroy();
		}
	}

	[Flags]
	public enum PopBackStackFlags { Inclusive = 1 }

	public enum FragmentTransit { None = 0, FragmentTransitionMask = 4095, FragmentOpen = 4097, FragmentClose = 8194, FragmentFade = 4099 }

	public class FragmentTransaction : Java.Lang.Object
	{
		private readonly FragmentManager manager;
		private readonly List<Op> ops = new List<Op>();
		internal bool addToBackStack;
		private readonly List<Action> undo = new List<Action>();

		private enum Kind { Add, Replace, Remove, Detach, Attach }

		private class Op
		{
			public Kind Kind;
			public int ContainerId;
			public Fragment Fragment;
			public string Tag;
		}

		internal FragmentTransaction(FragmentManager manager)
		{
			this.manager = manager;
		}

		public FragmentTransaction Add(int containerViewId, Fragment fragment)
		{
			return Add(containerViewId, fragment, null);
		}

		public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
		{
			ops.Add(new Op() { Kind = Kind.Add, ContainerId = containerViewId, Fragment = fragment, Tag = tag });
			return this;
		}

		public FragmentTransaction Replace(int containerViewId, Fragment fragment)
		{
			return Replace(containerViewId, fragment, null);
		}

		public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
		{
			ops.Add(new Op() { Kind = Kind.Replace, ContainerId = containerViewId, Fragment = fragment, Tag = tag });
			return this;
		}

		public FragmentTransaction Remove(Fragment fragment)
		{
			ops.Add(new Op() { Kind = Kind.Remove, Fragment = fragment });
			return this;
		}

		public FragmentTransaction Detach(Fragment fragment)
		{
			ops.Add(new Op() { Kind = Kind.Detach, Fragment = fragment });
			return this;
		}

		public FragmentTransaction Attach(Fragment fragment)
		{
			ops.Add(new Op() { Kind = Kind.Attach, Fragment = fragment });
			return this;
		}

		public FragmentTransaction SetTransition(FragmentTransit transit)
		{
			// The transit is ignored here, so no animation is recorded as Android would.
			return this;
		}

		public FragmentTransaction AddToBackStack(string name)
		{
			addToBackStack = true;
			return this;
		}

		public int Commit()
		{
			manager.Enqueue(this);
			// This always returns 0; Android returns the back stack entry's id when AddToBackStack
			// was called and a negative number otherwise.
			return 0;
		}

		/// <summary>The host saves no activity state, so this commits as Commit does.</summary>
		public int CommitAllowingStateLoss()
		{
			return Commit();
		}

		internal void Run()
		{
			foreach (Op op in ops)
			{
				switch (op.Kind)
				{
				case Kind.Add:
				case Kind.Attach:
					int container = op.Kind == Kind.Add ? op.ContainerId : op.Fragment.containerId;
					manager.AddFragment(op.Fragment, container, op.Tag);
					undo.Insert(0, () => manager.RemoveFragment(op.Fragment, op.Kind == Kind.Attach));
					break;
				case Kind.Replace:
					foreach (Fragment old in manager.added.Where(f => f.containerId == op.ContainerId).ToList())
					{
						// Replaced fragments stay created here even when the transaction is not on
						// the back stack, whereas Android destroys and detaches them in that case.
						manager.RemoveFragment(old, true);
						undo.Insert(0, () => manager.AddFragment(old, op.ContainerId, null));
					}
					manager.AddFragment(op.Fragment, op.ContainerId, op.Tag);
					undo.Insert(0, () => manager.RemoveFragment(op.Fragment, false));
					break;
				case Kind.Remove:
				case Kind.Detach:
					if (!manager.added.Contains(op.Fragment))
						break;
					int id = op.Fragment.containerId;
					// Remove is handled like Detach here, so a removed fragment keeps its created
					// state even without the back stack, whereas Android destroys and detaches it
					// then.
					manager.RemoveFragment(op.Fragment, true);
					undo.Insert(0, () => manager.AddFragment(op.Fragment, id, null));
					break;
				}
			}
		}

		internal void Reverse()
		{
			foreach (Action a in undo)
				a();
		}
	}
}
