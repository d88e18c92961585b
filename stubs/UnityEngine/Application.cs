// Stand-in for Unity's UnityEngine.Application, SystemInfo, RuntimePlatform and SystemLanguage:
// a desktop (macOS) player, neither the editor nor a phone, whose folders the host or a test sets.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath => Engine.PersistentDataPath;
        public static RuntimePlatform platform => RuntimePlatform.OSXPlayer;
        public static SystemLanguage systemLanguage => Engine.SystemLanguage;
        public static string version => "1.0";
        public static string identifier => "com.example.throwio";
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>No browser here: the URL is recorded in Engine.OpenedUrls.</summary>
        public static void OpenURL(string url)
        {
            Engine.s_openedUrls.Add(url);
            Debug.Log("OpenURL " + url);
        }

        /// <summary>Sets Engine.QuitRequested; the host decides when to stop.</summary>
        public static void Quit()
        {
            Engine.QuitRequested = true;
        }
    }

    public static class SystemInfo
    {
        /// <summary>A random id made once per persistentDataPath and kept there, like a device's own id.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string folder = Engine.PersistentDataPath;
                string file = Path.Combine(folder, "device_id");
                if (File.Exists(file)) return File.ReadAllText(file).Trim();
                string id = Guid.NewGuid().ToString("N");
                Directory.CreateDirectory(folder);
                File.WriteAllText(file, id);
                return id;
            }
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
    }

    public enum SystemLanguage
    {
        Afrikaans = 0,
        Arabic = 1,
        Basque = 2,
        Belarusian = 3,
        Bulgarian = 4,
        Catalan = 5,
        Chinese = 6,
        Czech = 7,
        Danish = 8,
        Dutch = 9,
        English = 10,
        Estonian = 11,
        Faroese = 12,
        Finnish = 13,
        French = 14,
        German = 15,
        Greek = 16,
        Hebrew = 17,
        Hungarian = 18,
        Icelandic = 19,
        Indonesian = 20,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Latvian = 24,
        Lithuanian = 25,
        Norwegian = 26,
        Polish = 27,
        Portuguese = 28,
        Romanian = 29,
        Russian = 30,
        SerboCroatian = 31,
        Slovak = 32,
        Slovenian = 33,
        Spanish = 34,
        Swedish = 35,
        Thai = 36,
        Turkish = 37,
        Ukrainian = 38,
        Vietnamese = 39,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42,
    }
}
