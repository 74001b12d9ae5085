// Stand-in for the Unity engine's Application and SystemInfo (UnityEngine): a desktop player's platform, paths, language, quit and log event.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16,
		WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20, PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German,
		Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian,
		Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		internal static void Reset()
		{
			logMessageReceived = null;
			runInBackground = false;
			targetFrameRate = -1;
			EngineHost.OpenedUrls.Clear();
		}

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			LogCallback handler = logMessageReceived;
			if (handler != null) handler(condition, stackTrace, type);
		}

		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }

		public static RuntimePlatform platform
		{
			get
			{
				if (OperatingSystem.IsWindows()) return RuntimePlatform.WindowsPlayer;
				if (OperatingSystem.IsMacOS()) return RuntimePlatform.OSXPlayer;
				return RuntimePlatform.LinuxPlayer;
			}
		}

		public static string productName { get { return EngineHost.ProductName; } }
		public static string companyName { get { return EngineHost.CompanyName; } }
		/// <summary>
		/// Fixed at "1.0" in this stub, while Unity returns the version set in the project's player
		/// settings.
		/// </summary>
		public static string version { get { return "1.0"; } }
		public static string identifier { get { return "com." + EngineHost.CompanyName + "." + EngineHost.ProductName; } }
		public static string persistentDataPath { get { return EngineHost.PersistentDataPath; } }
		public static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "Data"); } }
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "Data", "StreamingAssets"); } }
		public static string temporaryCachePath { get { return Path.Combine(Path.GetTempPath(), EngineHost.CompanyName, EngineHost.ProductName); } }
		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>
		/// Always NotReachable in this stub, while Unity reports the device's actual network state.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.NotReachable; } }

		public static SystemLanguage systemLanguage
		{
			get
			{
				CultureInfo culture = CultureInfo.CurrentUICulture;
				if (culture.Name.Length == 0) return SystemLanguage.English;
				if (culture.Name == "zh-CN" || culture.Name == "zh-SG" || culture.Name == "zh-Hans") return SystemLanguage.ChineseSimplified;
				if (culture.TwoLetterISOLanguageName == "zh") return SystemLanguage.ChineseTraditional;
				string english = culture.Parent.Name.Length == 0 ? culture.EnglishName : culture.Parent.EnglishName;
				SystemLanguage lang;
				return Enum.TryParse(english.Split(' ')[0], out lang) ? lang : SystemLanguage.Unknown;
			}
		}

		/// <summary>
		/// Quit only sets EngineHost.QuitRequested here, unlike Unity, which ends the player.
		/// </summary>
		public static void Quit() { EngineHost.QuitRequested = true; }

		/// <summary>
		/// OpenURL only records the URL in EngineHost.OpenedUrls, unlike Unity, which opens it with
		/// the system's handler.
		/// </summary>
		public static void OpenURL(string url) { EngineHost.OpenedUrls.Add(url); }
	}

	public sealed class SystemInfo
	{
		public static string deviceModel { get { return "PC"; } }
		public static string operatingSystem { get { return Environment.OSVersion.VersionString; } }
	}
}
