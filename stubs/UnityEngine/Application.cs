// Stand-in for the engine's services: Application, Debug, Time, Input, Screen, PlayerPrefs, RemoteSettings, Resources, JsonUtility, Social.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        English,
        Japanese,
        Unknown
    }

    public enum RuntimePlatform
    {
        Android,
        IPhonePlayer
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        // The host may set these; Host.Reset puts them back.
        public static RuntimePlatform platform { get; set; }
        public static NetworkReachability internetReachability { get; set; }
        public static string version { get; set; }

        public static SystemLanguage systemLanguage
        {
            get
            {
                switch (CultureInfo.CurrentCulture.TwoLetterISOLanguageName)
                {
                    case "ja": return SystemLanguage.Japanese;
                    case "en": return SystemLanguage.English;
                    default: return SystemLanguage.Unknown;
                }
            }
        }

        /// <summary>The folder that UNITY_PERSISTENT_DATA_PATH names.</summary>
        public static string persistentDataPath
        {
            get
            {
                return Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "OneLine");
            }
        }

        public static void OpenURL(string url)
        {
            Debug.Log("open URL " + url);
        }

        internal static void Reset()
        {
            logMessageReceived = null;
            platform = RuntimePlatform.Android;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            version = Environment.GetEnvironmentVariable("UNITY_APP_VERSION") ?? "1.0.0";
        }

        internal static void Raise(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }

        static Application()
        {
            Reset();
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild
        {
            get { return false; }
        }

        public static void Log(object message)
        {
            Write(LogType.Log, message?.ToString(), "");
        }

        public static void LogFormat(string format, params object[] args)
        {
            Log(string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message?.ToString(), "");
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            LogWarning(string.Format(format, args));
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message?.ToString(), "");
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            LogError(string.Format(format, args));
        }

        internal static void Write(LogType type, string message, string stackTrace)
        {
            Console.WriteLine(type == LogType.Log ? message : type + ": " + message);
            Application.Raise(message, stackTrace, type);
        }
    }

    public static class Time
    {
        public static float time
        {
            get { return Host.time; }
        }

        public static float deltaTime
        {
            get { return Host.FrameSeconds; }
        }

        public static float fixedDeltaTime
        {
            get { return Host.FrameSeconds; }
        }

        public static float realtimeSinceStartup
        {
            get { return Host.realtime; }
        }
    }

    public static class Input
    {
        public static Vector3 mousePosition
        {
            get { return Host.mouse; }
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && Host.mouseHeld;
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1242;
        public static int height { get; set; } = 2208;
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get { return (Camera)Object.FindObjectOfType(typeof(Camera)); }
        }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)))
                        {
                            values[pair.Key] = pair.Value.ValueKind == JsonValueKind.String ? pair.Value.GetString()
                                : pair.Value.TryGetInt32(out var i) && !pair.Value.GetRawText().Contains('.') ? i : (object)pair.Value.GetSingle();
                        }
                    }
                }
                return values;
            }
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out var value) && value is string s ? s : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out var value) && value is int i ? i : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        internal static void Reset()
        {
            values = null;
        }
    }

    /// <summary>Stands in for the remote-config service: values from UNITY_REMOTE_SETTINGS ("key=value,...").</summary>
    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();

        // The values are fixed for the run, so Updated is never raised.
        public static event UpdatedEventHandler Updated
        {
            add { }
            remove { }
        }

        public static int GetInt(string key, int defaultValue)
        {
            var setting = (Environment.GetEnvironmentVariable("UNITY_REMOTE_SETTINGS") ?? "").Split(',')
                .Select(s => s.Split('=')).FirstOrDefault(s => s.Length == 2 && s[0].Trim() == key);
            return setting != null && int.TryParse(setting[1], out var value) ? value : defaultValue;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; private set; }

        internal TextAsset(string text)
        {
            this.text = text;
        }
    }

    public static class Resources
    {
        /// <summary>Loads a text file from the Resources folder beside the program, by its path without extension.</summary>
        public static T Load<T>(string path) where T : Object
        {
            var folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            var file = Directory.Exists(folder)
                ? Directory.GetFiles(folder).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path))
                : null;
            return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) } as T;
        }
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions Options = CreateOptions(false);
        private static readonly JsonSerializerOptions PrettyOptions = CreateOptions(true);

        public static string ToJson(object obj, bool prettyPrint = false)
        {
            return JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? PrettyOptions : Options);
        }

        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, Options);
        }

        // As the engine: public and [SerializeField] fields, never properties.
        private static JsonSerializerOptions CreateOptions(bool indented)
        {
            var resolver = new DefaultJsonTypeInfoResolver();
            resolver.Modifiers.Add(info =>
            {
                if (info.Kind != JsonTypeInfoKind.Object)
                {
                    return;
                }
                info.Properties.Clear();
                for (var type = info.Type; type != null && type != typeof(object); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute))))
                    {
                        var property = info.CreateJsonPropertyInfo(field.FieldType, field.Name);
                        property.Get = field.GetValue;
                        property.Set = field.SetValue;
                        info.Properties.Add(property);
                    }
                }
            });
            return new JsonSerializerOptions { TypeInfoResolver = resolver, WriteIndented = indented };
        }
    }

    /// <summary>Stands in for the game-services sign-in and leaderboards: prints the report and answers true.</summary>
    public static class Social
    {
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.Log("Social score " + score + " board=" + board);
            callback(true);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Debug.Log("Social progress " + progress.ToString(CultureInfo.InvariantCulture) + " achievement=" + achievementID);
            callback(true);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type type;

        public RequireComponent(Type type)
        {
            this.type = type;
        }
    }
}
