// Stand-in for UnityEngine's assets and devices: Resources (files under Assets/Resources, blank
// prefab placeholders), TextAsset, AudioClip and AudioSource (print what plays), Texture2D (keeps
// PNG bytes and size, encodes a valid PNG), Sprite, Camera and RenderTexture, Font metrics,
// Animation and Canvas, and WWW / UnityWebRequest, which really fetch (http(s), file:// or a path).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using UnityStandIn;

namespace UnityStandIn
{
    /// <summary>Finds the project's Assets folder (a setting: GAME_ASSETS, else the nearest one above).</summary>
    public static class Assets
    {
        static string root;
        public static string Root
        {
            get
            {
                if (root != null) return root;
                root = Environment.GetEnvironmentVariable("GAME_ASSETS");
                foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                    for (var d = new DirectoryInfo(start); root == null && d != null; d = d.Parent)
                        if (Directory.Exists(Path.Combine(d.FullName, "Assets", "Resources"))) root = Path.Combine(d.FullName, "Assets");
                return root ??= Path.GetFullPath("Assets");
            }
        }
    }

    /// <summary>Fetches a URL or a file on a background task, counted as pending work of the host.</summary>
    internal static class Fetch
    {
        internal static readonly HttpClient Client = new HttpClient(new SocketsHttpHandler { UseProxy = false });

        internal static void Start(string url, Action<byte[], int, string> done)
        {
            int world = Host.BeginPending();
            Task.Run(async () =>
            {
                byte[] data = null;
                int status = 0;
                string error = null;
                try
                {
                    if (url.StartsWith("http://") || url.StartsWith("https://"))
                    {
                        using var resp = await Client.GetAsync(url);
                        status = (int)resp.StatusCode;
                        data = await resp.Content.ReadAsByteArrayAsync();
                        if (!resp.IsSuccessStatusCode) error = status + " " + resp.ReasonPhrase;
                    }
                    else
                    {
                        string path = url.StartsWith("file://") ? new Uri(url).LocalPath : url;
                        if (File.Exists(path)) { data = File.ReadAllBytes(path); status = 200; }
                        else error = "Cannot open file " + path;
                    }
                }
                catch (Exception e) { error = e.Message; }
                try { if (world == Host.World) done(data, status, error); }
                finally { Host.EndPending(world); }
            });
        }

        internal static string ClipName(string url)
        {
            return Path.GetFileNameWithoutExtension(url.Split('?')[0].Split('/').Last());
        }
    }
}

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public enum AudioType { UNKNOWN = 0, MPEG = 13, OGGVORBIS = 14, WAV = 20 }

    /// <summary>Sound is a device: a clip is blank and carries only its name.</summary>
    public sealed class AudioClip : Object { }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        public bool playOnAwake = true;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Prints a line instead of playing sound. isPlaying stays true until Stop, whereas Unity
        /// clears it when a non-looping clip ends.
        /// </summary>
        public void Play()
        {
            isPlaying = clip != null;
            Console.WriteLine("[sound] play " + (clip == null ? "nothing" : clip.name) + (loop ? " (loop)" : "") + " on " + gameObject.name);
        }
        /// <summary>
        /// Prints and logs to Host.Logs instead of playing sound, and isPlaying is not changed.
        /// </summary>
        public void PlayOneShot(AudioClip oneShot)
        {
            Console.WriteLine("[sound] play once " + (oneShot == null ? "nothing" : oneShot.name) + " on " + gameObject.name);
            lock (Host.Logs) Host.Logs.Add("[sound] once " + (oneShot == null ? "nothing" : oneShot.name));
        }
        public void Stop()
        {
            if (isPlaying) Console.WriteLine("[sound] stop " + clip?.name + " on " + gameObject.name);
            isPlaying = false;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        internal static void Clear() { prefabs.Clear(); }

        static string FileFor(string path)
        {
            string dir = Path.Combine(Assets.Root, "Resources", Path.GetDirectoryName(path) ?? "");
            string name = Path.GetFileName(path);
            return Directory.Exists(dir) ? Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name) : null;
        }

        /// <summary>
        /// Only .mp3, .wav and .ogg give an AudioClip and any other file a TextAsset, so asking for
        /// a Texture2D gives null where Unity would load the image.
        /// </summary>
        static Object FromFile(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            bool audio = ext == ".mp3" || ext == ".wav" || ext == ".ogg";
            string name = Path.GetFileNameWithoutExtension(file);
            if (audio && type.IsAssignableFrom(typeof(AudioClip))) return new AudioClip { name = name };
            if (!audio && type.IsAssignableFrom(typeof(TextAsset))) return new TextAsset { name = name, text = File.ReadAllText(file) };
            return null;
        }

        /// <summary>A prefab path gives a blank placeholder, the same one for the same path, outside the scene.</summary>
        public static T Load<T>(string path) where T : Object
        {
            // Any path gives a GameObject here, even one with no file, where Unity returns null
            // for a missing prefab.
            if (typeof(T) == typeof(GameObject))
            {
                if (!prefabs.TryGetValue(path, out var prefab))
                    prefabs[path] = prefab = new GameObject(Path.GetFileName(path), false);
                return prefab as T;
            }
            string file = FileFor(path);
            return file == null ? null : FromFile(file, typeof(T)) as T;
        }

        public static Object Load(string path)
        {
            string file = FileFor(path);
            return file == null ? null : FromFile(file, typeof(Object));
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Assets.Root, "Resources", path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir).OrderBy(f => f).Select(f => FromFile(f, typeof(T)) as T).Where(o => o != null).ToArray();
        }
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    /// <summary>Keeps the bytes it was given; the size is read from a PNG's header.</summary>
    public sealed class Texture2D : Texture
    {
        internal byte[] bytes;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        /// <summary>
        /// Unlike Unity, which decodes PNG and JPG into pixels, this only reads the width and
        /// height from a PNG header. A JPG or shorter data gives false.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            bytes = data;
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }

        /// <summary>
        /// Both bodies are empty: no pixels are read from the active render target or uploaded, as
        /// Unity does.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }

        /// <summary>A valid PNG of the texture's size (black pixels: nothing is rendered).</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new byte[(width * 3 + 1) * height];
            var zipped = new MemoryStream();
            using (var z = new ZLibStream(zipped, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            BigEndian(header, 0, width);
            BigEndian(header, 4, height);
            header[8] = 8;
            header[9] = 2;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", zipped.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void BigEndian(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var len = new byte[4];
            BigEndian(len, 0, data.Length);
            s.Write(len);
            var body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            s.Write(body);
            uint crc = 0xFFFFFFFF;
            foreach (byte x in body)
            {
                crc ^= x;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            var c = new byte[4];
            BigEndian(c, 0, (int)~crc);
            s.Write(c);
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect, name = "sprite" }; }
    }

    /// <summary>Rendering is a device: a render texture only has a size.</summary>
    public sealed class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public sealed class Camera : Behaviour
    {
        public RenderTexture targetTexture { get; set; }
        public void Render() { }
    }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public struct CharacterInfo
    {
        public int advance;
    }

    /// <summary>Glyph metrics are a plain function of the size: wide glyphs take the size, others half.</summary>
    public sealed class Font : Object
    {
        public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal) { }
        /// <summary>
        /// Always true here, whereas Unity returns false for a character not yet in the font
        /// texture.
        /// </summary>
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size)
        {
            info = new CharacterInfo { advance = ch >= 0x2E80 ? size : (size + 1) / 2 };
            return true;
        }
    }

    public sealed class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Always returns true and keeps isPlaying set until Stop. Unity returns false with no
        /// default clip and clears isPlaying when the clip ends.
        /// </summary>
        public bool Play() { isPlaying = true; return true; }
        public void Stop() { isPlaying = false; }
    }

    public sealed class Canvas : Behaviour
    {
        public bool overrideSorting { get; set; }
    }

    /// <summary>Really fetches http(s), file:// or a plain path on a background task.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly string url;
        volatile bool done;
        public WWW(string url)
        {
            this.url = url;
            Fetch.Start(url, (data, status, err) => { bytes = data; error = err; done = true; });
        }
        public override bool keepWaiting { get { return !done; } }
        public bool isDone { get { return done; } }
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public string text { get { return bytes == null ? "" : System.Text.Encoding.UTF8.GetString(bytes); } }
        /// <summary>
        /// Unity decodes the downloaded audio. Here a blank clip named after the URL's file is
        /// made, even after a failed fetch.
        /// </summary>
        public AudioClip GetAudioClip() { return new AudioClip { name = Fetch.ClipName(url) }; }
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType) { return GetAudioClip(); }
        public void Dispose() { }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler { }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        internal AudioClip clip;
        public static AudioClip GetContent(UnityWebRequest www) { return (www.downloadHandler as DownloadHandlerAudioClip)?.clip; }
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        internal string url;
        public DownloadHandler downloadHandler { get; set; }
        public string error { get; private set; }
        public bool isHttpError { get; private set; }
        public bool isNetworkError { get; private set; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            Fetch.Start(url, (data, status, err) =>
            {
                error = err;
                isNetworkError = err != null && status == 0;
                isHttpError = status >= 400;
                if (err == null && downloadHandler is DownloadHandlerAudioClip h) h.clip = new AudioClip { name = Fetch.ClipName(url) };
                op.isDone = true;
            });
            return op;
        }
        public void Dispose() { }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            return new UnityWebRequest { url = uri, downloadHandler = new DownloadHandlerAudioClip() };
        }
    }
}

namespace UnityEngine.Sprites
{
    public static class DataUtility
    {
        /// <summary>
        /// A fixed full-texture rectangle for every sprite, unlike Unity, which gives the sprite's
        /// own UVs within its texture or atlas.
        /// </summary>
        public static Vector4 GetOuterUV(Sprite sprite) { return new Vector4(0, 0, 1, 1); }
    }
}
