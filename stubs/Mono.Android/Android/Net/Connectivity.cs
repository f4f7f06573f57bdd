// Stand-in for Android's connectivity manager: the device's network is up.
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
			get { return new NetworkInfo(); }
		}
	}
}
