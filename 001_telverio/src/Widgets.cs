using System.Net;
using Android.Content;
using Android.Widget;
using Com.Galrelio.Android.Library;
using Com.Galrelio.Android.Library.UI;

namespace telverio
{
	/// <summary>
	/// The ad SDK's interstitial view as the app builds it.
	/// </summary>
	public class MySASInterstitialView : SASInterstitialView
	{
		public MySASInterstitialView(Context context) : base(context)
		{
		}
	}

	/// <summary>
	/// An image view that keeps the left part of a picture wider than the view.
	/// </summary>
	public class LeftCropImage : ImageView
	{
		public LeftCropImage(Context context) : base(context)
		{
			SetScaleType(ScaleType.Matrix);
		}
	}

	public static class Reachability
	{
		public static bool HasNetwork(Context context)
		{
			var manager = (Android.Net.ConnectivityManager)context.GetSystemService(Context.ConnectivityService);
			return manager.ActiveNetworkInfo != null && manager.ActiveNetworkInfo.IsConnected;
		}
	}

	/// <summary>
	/// Sends the time of a walk, with the walker's login, to the content service.
	/// </summary>
	public class ChronoWebService
	{
		public async void PostChronoTime(string login, string password, System.TimeSpan time, Balade balade)
		{
			try
			{
				using (var client = new WebClient())
				{
					client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
					string data = "id=" + balade.id +
						"&login=" + System.Web.HttpUtility.UrlEncode(login) +
						"&password=" + System.Web.HttpUtility.UrlEncode(password) +
						"&time=" + (int)time.TotalSeconds;
					await System.Threading.Tasks.Task.Run(() => client.UploadString("http://content.example/try/api?json=setChrono", data));
				}
			}
			catch (WebException e)
			{
				System.Console.WriteLine("PostChronoTime Error: " + e.Message);
			}
		}
	}
}
