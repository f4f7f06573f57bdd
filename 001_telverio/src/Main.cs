using System;
using System.Collections.Generic;
using System.IO;
using Android.App;

namespace telverio
{
	/// <summary>
	/// The app's shared state: the main activity, the settings, the application of this package
	/// and its packs.
	/// </summary>
	public static class Main
	{
		public enum ObjectStatus { Online }

		public const string DATABASE_PATH = "tours.db";

		public static Activity mainActivity;
		public static SeBaladerSharedInterface mainActivityInterface;

		private static Application _mainApplication;
		private static List<Pack> _mainApplicationPacks;
		private static List<Pack> _otherApplicationsPacks;

		public static void Initialize(Activity activity)
		{
			mainActivity = activity;
			mainActivityInterface = activity as SeBaladerSharedInterface;
			foreach (ResourceManager.DIRECTORY d in Enum.GetValues(typeof(ResourceManager.DIRECTORY)))
			{
				ResourceManager.GetFolder(d);
			}
			Customisation.Initialize();
		}

		public static string Config(string key)
		{
			return Customisation.Config(key);
		}

		/// <summary>
		/// The setting as the last installed version had it (version.cfg).
		/// </summary>
		public static string OldConfig(string key)
		{
			if (key == "version" && VersionManager.Instance.CurrentVersion != null)
			{
				return VersionManager.Instance.CurrentVersion.ToString();
			}
			return Config(key);
		}

		public static Stream OpenStreamFromPack(string fileName)
		{
			return mainActivity.Assets.Open(fileName);
		}

		/// <summary>
		/// The name of this package's application: the string ApplicationName_&lt;first part of the package&gt;.
		/// </summary>
		public static string ApplicationName {
			get {
				if (mainActivity == null)
					return null;
				string packageName = mainActivity.PackageName;
				int id = mainActivity.Resources.GetIdentifier("ApplicationName_" + packageName.Split('.')[0], "string", packageName);
				return id == 0 ? null : mainActivity.Resources.GetString(id);
			}
		}

		/// <summary>
		/// The id of this package's application once MainApplication has found it, else 0 (the
		/// update then asks for every application). It reads no database, so the update thread can
		/// ask for it.
		/// </summary>
		public static int ApplicationID {
			get {
				return _mainApplication != null ? _mainApplication.id : 0;
			}
		}

		public static ObjectStatus ApplicationStatus {
			get {
				return ObjectStatus.Online;
			}
		}

		public static string getObjectStatusString(ObjectStatus status)
		{
			return status.ToString().ToLower();
		}

		public static Application MainApplication {
			get {
				if (_mainApplication == null)
				{
					string name = ApplicationName;
					Application app = DatabaseManager.Instance.allApplications.Find(a => a.name == name);
					if (app == null)
					{
						return new Application();
					}
					_mainApplication = app;
				}
				return _mainApplication;
			}
		}

		public static List<Pack> MainApplicationPacks {
			get {
				if (_mainApplicationPacks == null)
				{
					_mainApplicationPacks = DatabaseManager.Instance.GetPacksOfApplication(MainApplication);
				}
				return _mainApplicationPacks;
			}
		}

		public static List<Pack> OtherApplicationsPacks {
			get {
				if (_otherApplicationsPacks == null)
				{
					_otherApplicationsPacks = DatabaseManager.Instance.GetOtherPacksOfApplication(MainApplication);
				}
				return _otherApplicationsPacks;
			}
		}

		/// <summary>
		/// Drops the caches above; DatabaseManager.Reset calls it.
		/// </summary>
		public static void Reset()
		{
			_mainApplication = null;
			_mainApplicationPacks = null;
			_otherApplicationsPacks = null;
		}

		/// <summary>
		/// Called from the update thread when an update brought changes.
		/// </summary>
		public static void EndOfUpdate()
		{
			DatabaseManager.Instance.Reset();
			mainActivity.RunOnUiThread(() => UIManager.Instance.OnUpdateFinished());
		}
	}

	public interface SeBaladerSharedInterface
	{
		bool isPaused();
		void LaunchActivityUpdateAvailable();
	}
}
