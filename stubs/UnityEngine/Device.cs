// Stand-in for Unity's device services: Application, PlayerPrefs, SystemInfo, Screen, Input, Time and Debug.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine;

public static class Application
{
    private static string data;

    // Set by the host to the project's src/ folder.
    public static string dataPath
    {
        get { return data ?? Path.GetFullPath("src"); }
        set { data = value; }
    }

    // <device>/Android/data/ARBody/files, where <device> is $ARBODY_DEVICE or ./device.
    public static string persistentDataPath
    {
        get
        {
            string device = Environment.GetEnvironmentVariable("ARBODY_DEVICE");
            string path = Path.GetFullPath(Path.Combine(string.IsNullOrEmpty(device) ? "device" : device, "Android", "data", "ARBody", "files"));
            Directory.CreateDirectory(path);
            return path;
        }
    }

    /// <summary>
    /// Unlike Unity, where this property is read-only, the stub lets the host set it; it starts as
    /// ReachableViaLocalAreaNetwork, and Player.Reset puts that value back.
    /// </summary>
    public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

    /// <summary>
    /// This only prints the address to the console, whereas Unity hands it to the system to open.
    /// </summary>
    public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);

    public static void LoadLevel(string name) => Player.RequestLoad(name);
    public static AsyncOperation LoadLevelAsync(string levelName) => Player.RequestLoadAsync(levelName);
}

// Kept in <persistentDataPath>/PlayerPrefs.txt (JSON; "s:" or "i:" marks the type), read and written at each call.
public static class PlayerPrefs
{
    public static bool HasKey(string key) => Read().ContainsKey(key);

    public static string GetString(string key, string defaultValue = "") =>
        Read().TryGetValue(key, out string v) && v.StartsWith("s:") ? v.Substring(2) : defaultValue;

    public static int GetInt(string key, int defaultValue = 0) =>
        Read().TryGetValue(key, out string v) && v.StartsWith("i:") && int.TryParse(v.Substring(2), out int i) ? i : defaultValue;

    public static void SetString(string key, string value) => Write(key, "s:" + value);
    public static void SetInt(string key, int value) => Write(key, "i:" + value);

    private static string Store => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

    private static Dictionary<string, string> Read() =>
        File.Exists(Store) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Store)) : new Dictionary<string, string>();

    private static void Write(string key, string value)
    {
        Dictionary<string, string> all = Read();
        all[key] = value;
        File.WriteAllText(Store, JsonSerializer.Serialize(all));
    }
}

public static class SystemInfo
{
    private static string id;

    // Stable for the machine: a hash of /etc/machine-id, or of the machine name.
    public static string deviceUniqueIdentifier
    {
        get
        {
            if (id == null)
            {
                string seed = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : "";
                seed = seed.Length > 0 ? seed : Environment.MachineName;
                id = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(seed))).ToLowerInvariant();
            }
            return id;
        }
    }
}

public static class Screen
{
    /// <summary>
    /// The size is fixed at 1280 by 720, whereas Unity reports the real screen or window size.
    /// </summary>
    public static int width => 1280;
    public static int height => 720;
}

// Reports what the host fed for the current frame only.
public static class Input
{
    public static Vector3 mousePosition => Player.mousePosition;
    public static int touchCount => Player.touches.Count;

    public static bool GetKeyDown(KeyCode key) => Player.keysDown.Contains(key);
    public static bool GetMouseButtonDown(int button) => button >= 0 && button < 3 && Player.buttonsDown[button];
    public static bool GetMouseButtonUp(int button) => button >= 0 && button < 3 && Player.buttonsUp[button];
    public static Touch GetTouch(int index) => Player.touches[index];
}

// Simulated time: every frame lasts 1/60 s.
public static class Time
{
    public static float deltaTime => Player.FrameTime;
    public static float time => (float)Player.now;
    public static int frameCount => Player.frame;
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(Text(message));
    public static void LogWarning(object message) => Console.WriteLine("Warning: " + Text(message));
    public static void LogError(object message) => Console.WriteLine("Error: " + Text(message));

    private static string Text(object message) => message == null ? "Null" : message.ToString();
}
