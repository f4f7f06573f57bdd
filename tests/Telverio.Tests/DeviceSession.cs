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

		/// <summary>The row of the list, grid or gallery (by its id) that shows the text.</summary>
		public static int Row(string screen, string list, string text)
		{
			int row = -1;
			bool inList = false;
			foreach (string line in screen.Split('\n'))
			{
				string trimmed = line.Trim();
				if (trimmed.StartsWith(list + " "))
					inList = true;
				else if (inList && trimmed.StartsWith("[") && trimmed.EndsWith("]"))
					row = int.Parse(trimmed.Trim('[', ']'));
				else if (inList && row >= 0 && trimmed.Contains("\"" + text + "\""))
					return row;
			}
			throw new Xunit.Sdk.XunitException("no row \"" + text + "\" in " + list + ":\n" + screen);
		}

		/// <summary>Taps the row of the list that shows the text, and lets the page it opens come.</summary>
		public string TapRow(string list, string text)
		{
			Send("tap " + list + " " + Row(Send("screen"), list, text));
			return Send("wait 1");
		}

		/// <summary>Quits the app and returns the device's exit code.</summary>
		public int Quit()
		{
			Send("quit");
			process.StandardInput.Close();
			Assert.True(process.WaitForExit(30000), "the device did not stop");
			return process.ExitCode;
		}

		/// <summary>Gives a command that ends the app: what the device printed until it stopped, and its exit code.</summary>
		public string SendUntilExit(string command, out int exitCode)
		{
			process.StandardInput.WriteLine(command);
			Task<string> output = process.StandardOutput.ReadToEndAsync();
			Assert.True(output.Wait(TimeSpan.FromSeconds(30)) && process.WaitForExit(30000), "the device did not stop");
			exitCode = process.ExitCode;
			return output.Result;
		}

		public void Dispose()
		{
			if (!process.HasExited)
				process.Kill();
			process.Dispose();
		}
	}
}
