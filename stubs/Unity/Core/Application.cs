// Stand-in for Unity's engine (headless): Application, RuntimePlatform, Debug (to standard output)
// and PlayerPrefs (the strings the game keeps, in PlayerPrefs.json under Application.persistentDataPath).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        Android = 11,
        LinuxPlayer = 13
    }

    public static class Application
    {
        private static string sPersistentDataPath;

        /// The machine's platform; the start or a test may set another.
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        public static string identifier { get; set; } = "com.example.idlegame";
        public static string version { get; set; } = "1.0.0";
        public static int targetFrameRate { get; set; } = -1;

        /// The last address given to OpenURL (nothing is opened).
        public static string lastOpenedURL { get; private set; }

        /// The save folder; the start sets it (default: PersistentData beside the program).
        public static string persistentDataPath
        {
            get
            {
                if (sPersistentDataPath == null)
                {
                    persistentDataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");
                }
                return sPersistentDataPath;
            }
            set
            {
                sPersistentDataPath = value;
                Directory.CreateDirectory(value);
                PlayerPrefs.reload();
            }
        }

        /// Asks the frame loop to stop after this frame; EngineLoop.Run then sends OnApplicationQuit.
        public static void Quit()
        {
            EngineLoop.requestQuit();
        }

        public static void OpenURL(string pUrl)
        {
            lastOpenedURL = pUrl;
            Debug.Log("OpenURL: " + pUrl);
        }
    }

    public static class Debug
    {
        public static void Log(object pMessage)
        {
            Console.WriteLine(pMessage);
        }

        public static void LogWarning(object pMessage)
        {
            Console.WriteLine("Warning: " + pMessage);
        }

        public static void LogError(object pMessage)
        {
            Console.WriteLine("Error: " + pMessage);
        }

        public static void LogException(Exception pException)
        {
            Console.WriteLine("Exception: " + pException);
        }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, string> sValues;

        private static string filePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        private static Dictionary<string, string> values
        {
            get
            {
                if (sValues == null)
                {
                    string lPath = filePath;
                    sValues = File.Exists(lPath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(lPath)) : new Dictionary<string, string>();
                }
                return sValues;
            }
        }

        /// Forgets the values in memory; they are read again from the file of the current folder.
        internal static void reload()
        {
            sValues = null;
        }

        public static void SetString(string pKey, string pValue)
        {
            values[pKey] = pValue;
        }

        public static string GetString(string pKey, string pDefault = "")
        {
            return values.TryGetValue(pKey, out string lValue) ? lValue : pDefault;
        }

        public static bool HasKey(string pKey)
        {
            return values.ContainsKey(pKey);
        }

        public static void DeleteKey(string pKey)
        {
            values.Remove(pKey);
        }

        public static void Save()
        {
            File.WriteAllText(filePath, JsonSerializer.Serialize(values));
        }
    }
}
