using System;
using System.Threading.Tasks;
using Android.App;

namespace telverio
{
	/// <summary>
	/// The loading spinner of an activity: a progress dialog with a message.
	/// </summary>
	public class SpinnerDialog
	{
		private readonly Activity activity;
		private readonly ProgressDialog dialog;

		public SpinnerDialog(Activity activity)
		{
			this.activity = activity;
			dialog = new ProgressDialog(activity);
			dialog.Indeterminate = true;
		}

		public bool IsShowing {
			get { return dialog.IsShowing; }
		}

		public void SetMessage(string message)
		{
			dialog.SetMessage(message);
		}

		public void Show()
		{
			dialog.Show();
		}

		public void ShowSpinner()
		{
			dialog.Show();
		}

		/// <summary>
		/// Shows the spinner while the callback runs off the UI thread, then hides it.
		/// </summary>
		public void ShowSpinnerAndCallCB(Func<object> cb)
		{
			dialog.Show();
			Task.Run(cb).ContinueWith(t => activity.RunOnUiThread(() => dialog.Dismiss()));
		}

		public void Dismiss()
		{
			dialog.Dismiss();
		}
	}
}
