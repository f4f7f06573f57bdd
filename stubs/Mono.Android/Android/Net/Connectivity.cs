// Stand-in for Android's connectivity manager: the device's network is up until the device's
// console turns it off ("network off"); then there is no active network. Only the report changes:
// HTTP still goes through.
namespace Android.App
{
	public static partial class Host
	{
		/// <summary>The device's network as the connectivity manager reports it ("network on|off").</summary>
		public static bool NetworkUp = true;
	}
}

namespace Android.Net
{
	public class NetworkInfo : Java.Lang.Object
	{
		public bool IsConnected {
			get { return true; }
		}
	}

	public class ConnectivityManager : Java.Lang.Object
	{
		public NetworkInfo ActiveNetworkInfo {
			get { return Android.App.Host.NetworkUp ? new NetworkInfo() : null; }
		}
	}
}
