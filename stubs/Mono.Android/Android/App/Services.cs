// Stand-in for Android's android.app.AlarmManager and android.app.PendingIntent (with the
// AlarmType and PendingIntentFlags values): an alarm is reported (printed), not run.
using Android.Content;

namespace Android.App
{
	public enum AlarmType { Rtc = 1, RtcWakeup = 0, ElapsedRealtime = 3 }

	public enum PendingIntentFlags { CancelCurrent = 268435456, UpdateCurrent = 134217728, OneShot = 1073741824 }

	public class PendingIntent : Java.Lang.Object
	{
		private PendingIntent(Intent intent)
		{
			Intent = intent;
		}

		internal Intent Intent { get; }

		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			return new PendingIntent(intent);
		}
	}

	public class AlarmManager : Java.Lang.Object
	{
		public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation)
		{
			Host.Report("alarm: at " + triggerAtMillis + " start " + operation.Intent);
		}
	}
}
