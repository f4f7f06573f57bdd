using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Telverio.Tests
{
	/// <summary>The infos page with the update text, and the update-available screen.</summary>
	[Collection("app")]
	public class InfosAndUpdateTests
	{
		readonly AppFixture app;

		public InfosAndUpdateTests(AppFixture app)
		{
			this.app = app;
		}

		static string NewData()
		{
			return Path.Combine(Path.GetTempPath(), "telverio-device-" + Guid.NewGuid().ToString("N"));
		}

		[Fact]
		public void TheInfosPageShowsItsSettingAndTheUpdateText()
		{
			// The first update stops before its POIs until the proxy lets them through.
			using (var proxy = new HoldingProxy(app.Server.ProxyUrl, "json=getPoiUpdate&date="))
			using (var device = new DeviceSession(proxy.Url, NewData()))
			{
				device.Send("wait 6");
				// The unfinished update leaves the carrousel's spinner open, and it takes the touches until back closes it.
				Assert.Contains("message \"Chargement\"", device.Send("screen"));
				device.Send("back");
				device.Send("tap image_infos");
				device.Send("wait 1");
				string infos = device.Send("screen");
				Assert.Contains("title TextView \"Infos\"", infos);
				Assert.Contains("webview WebView url http://content.example/try/files/infos.html", infos);
				Assert.Contains("textViewForDonate TextView \"Updating balade progress  4/4\"", infos);

				proxy.Release();
				device.Send("wait 2");
				Assert.Contains("== ActivityUpdateAvailable", device.Send("screen"));
				// Back on the refreshed main screen, the infos page tells that the app is up to date.
				device.Send("back");
				device.Send("tap image_infos");
				device.Send("wait 1");
				infos = device.Send("screen");
				Assert.Contains("textViewForDonate TextView \"L'application est à jour\"", infos);
				Assert.Contains("webview WebView url http://content.example/try/files/infos.html", infos);
				Assert.Equal(0, device.Quit());
			}
		}

		[Fact]
		public void AnUpdateWithChangesOpensTheUpdateScreenWhoseButtonRestartsTheApp()
		{
			using (var device = new DeviceSession(app.Server.ProxyUrl, NewData()))
			{
				device.Send("wait 7");
				Assert.Contains("exit_btn Button \"Une mise à jour est disponible : redémarrer l’application\"", device.Send("screen"));
				int exitCode;
				string output = device.SendUntilExit("tap exit_btn", out exitCode);
				Match alarm = Regex.Match(output, @"alarm: at (\d+) start Intent \{ cmp=MainActivity \}");
				Assert.True(alarm.Success, output);
				Assert.InRange(long.Parse(alarm.Groups[1].Value) - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), -10000, 1000);
				Assert.Equal(0, exitCode);
			}
		}
	}

	/// <summary>
	/// A proxy in front of the content server that holds the requests whose URL contains a text
	/// until Release; it forwards GET requests.
	/// </summary>
	sealed class HoldingProxy : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		readonly HttpClient client;
		readonly string held;
		readonly ManualResetEventSlim released = new ManualResetEventSlim();
		public readonly string Url;

		public HoldingProxy(string server, string held)
		{
			this.held = held;
			client = new HttpClient(new HttpClientHandler() { Proxy = new WebProxy(server), UseProxy = true });
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			listener.Prefixes.Add("http://*:" + port + "/");
			listener.Start();
			Url = "http://127.0.0.1:" + port;
			Task.Run(Accept);
		}

		public void Release()
		{
			released.Set();
		}

		async Task Accept()
		{
			while (listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = await listener.GetContextAsync(); }
				catch { return; }
				_ = Task.Run(() => Forward(ctx));
			}
		}

		void Forward(HttpListenerContext ctx)
		{
			if (ctx.Request.Url.ToString().Contains(held))
				released.Wait(TimeSpan.FromSeconds(60));
			using (HttpResponseMessage response = client.GetAsync(ctx.Request.Url).Result)
			{
				byte[] body = response.Content.ReadAsByteArrayAsync().Result;
				ctx.Response.StatusCode = (int)response.StatusCode;
				ctx.Response.ContentType = response.Content.Headers.ContentType?.ToString();
				ctx.Response.OutputStream.Write(body, 0, body.Length);
				ctx.Response.Close();
			}
		}

		public void Dispose()
		{
			released.Set();
			listener.Close();
			client.Dispose();
		}
	}
}
