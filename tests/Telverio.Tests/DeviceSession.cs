using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Telverio.Tests
{
	/// <summary>
	/// The device (stubs/Device) as a child process, with the proxy pointing at the content server:
	/// Send gives a command and returns what the device printed for it.
	/// </summary>
	public sealed class DeviceSession : IDisposable
	{
		readonly Process process;

		public DeviceSession(string proxy, string dataDir, string package = null)
		{
			var info = new ProcessStartInfo("dotnet") {
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				UseShellExecute = false,
			};
			info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Device.dll"));
			info.ArgumentList.Add("--data");
			info.ArgumentList.Add(dataDir);
			if (package != null)
			{
				info.ArgumentList.Add("--package");
				info.ArgumentList.Add(package);
			}
			info.Environment["http_proxy"] = proxy;
			process = Process.Start(info);
			Read();
		}

		public string Send(string command)
		{
			process.StandardInput.WriteLine(command);
			return Read();
		}

		/// <summary>The device's output up to its next prompt line "$".</summary>
		string Read()
		{
			var output = new StringBuilder();
			Task<string> line;
			while ((line = process.StandardOutput.ReadLineAsync()).Wait(TimeSpan.FromSeconds(60)) && line.Result != null && line.Result != "$")
				output.AppendLine(line.Result);
			Assert.True(line.IsCompleted && line.Result == "$", "the device stopped: " + output);
			return output.ToString();
		}

		/// <summary>Quits the app and returns the device's exit code.</summary>
		public int Quit()
		{
			Send("quit");
			process.StandardInput.Close();
			Assert.True(process.WaitForExit(30000), "the device did not stop");
			return process.ExitCode;
		}

		public void Dispose()
		{
			if (!process.HasExited)
				process.Kill();
			process.Dispose();
		}
	}
}
