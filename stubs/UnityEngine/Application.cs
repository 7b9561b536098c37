// Stand-in for Unity's Application, SystemInfo, Screen, Shader, RenderSettings and PlayerPrefs.
// It draws nothing, plays no sound and simulates no physics.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }
    public enum SystemLanguage { English, French, German, Spanish, Unknown }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>
        /// These give false, false and LinuxPlayer on any machine, while Unity reports where the
        /// game actually runs.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return false; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static SystemLanguage systemLanguage
        {
            get { return Enum.TryParse(System.Globalization.CultureInfo.CurrentUICulture.EnglishName.Split(' ')[0], out SystemLanguage l) ? l : SystemLanguage.English; }
        }

        /// <summary>The folder named by the PERSISTENT_DATA_PATH setting, else "persistent" under the working folder.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Directory.GetCurrentDirectory(), "persistent");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>Sends OnApplicationQuit to every script; the run ends unless one calls CancelQuit.</summary>
        public static void Quit() { Engine.Quit(); }
        public static void CancelQuit() { Engine._quitCancelled = true; }
        /// <summary>
        /// This only logs the address, while Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) { Engine.Output("OpenURL: " + url); }
        /// <summary>
        /// This loads at once, inside the call, while Unity completes a load started this way in
        /// the next frame.
        /// </summary>
        public static void LoadLevel(string name) { Engine.LoadScene(name); }
    }

    public static class SystemInfo
    {
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static string processorType { get { return Environment.ProcessorCount + " x " + System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture; } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        public static string graphicsDeviceName { get { return "Null Device"; } }
        public static string graphicsDeviceVersion { get { return "NULL 1.0"; } }
        public static int graphicsMemorySize { get { return 0; } }
        public static string deviceName { get { return Environment.MachineName; } }

        /// <summary>Stable for a machine: a hash of its machine id, or of its name where there is none.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string id = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
                return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(id))).ToLowerInvariant();
            }
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1920 by 1080, while Unity gives the current resolution.
        /// </summary>
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Shader
    {
        public static int globalMaximumLOD { get; set; } = int.MaxValue;
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
    }

    /// <summary>Kept in the file "prefs" under Application.persistentDataPath, loaded on first use.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> _values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "prefs"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (_values != null) return _values;
                _values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        string[] p = line.Split('\t');
                        if (p.Length != 3) continue;
                        string key = Uri.UnescapeDataString(p[1]), v = Uri.UnescapeDataString(p[2]);
                        var inv = System.Globalization.CultureInfo.InvariantCulture;
                        _values[key] = p[0] == "i" ? int.Parse(v, inv) : p[0] == "f" ? float.Parse(v, inv) : (object)v;
                    }
                return _values;
            }
        }

        internal static void Unload() { _values = null; }

        public static void Save()
        {
            if (_values == null) return;
            List<string> lines = new List<string>();
            foreach (var kv in _values)
            {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string v = Convert.ToString(kv.Value, System.Globalization.CultureInfo.InvariantCulture);
                lines.Add(type + "\t" + Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(v));
            }
            File.WriteAllLines(FilePath, lines);
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
    }
}
