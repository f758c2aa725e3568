// Stand-in for the Unity engine: Resources (files in a Resources folder beside the program), WWW
// (HttpClient for http(s), the disk for file://) and AssetBundle (here, a zip file).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

        // For the host or a test: the folder that stands for the engine's Resources.
        public static string folder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path)
        {
            return Load<TextAsset>(path);
        }

        // Found by path without extension; the same file gives the same asset again.
        public static T Load<T>(string path) where T : Object
        {
            string dir = Path.Combine(folder, Path.GetDirectoryName(path) ?? string.Empty);
            string file = Directory.Exists(dir)
                ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").OrderBy(f => f).FirstOrDefault()
                : null;
            if (file == null)
                return null;
            if (!loaded.TryGetValue((file, typeof(T)), out Object asset))
            {
                asset = Create<T>(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
                loaded[(file, typeof(T))] = asset;
            }
            return (T)asset;
        }

        /// <summary>
        /// Texture, Font and Sprite come out empty, with only the name set and the file's bytes
        /// ignored, unlike Unity, which builds them from the file's content.
        /// </summary>
        internal static T Create<T>(string name, byte[] data) where T : Object
        {
            Object asset;
            if (typeof(T) == typeof(Texture))
                asset = new Texture();
            else if (typeof(T) == typeof(Font))
                asset = new Font();
            else if (typeof(T) == typeof(Sprite))
                asset = new Sprite();
            else
                asset = new TextAsset(data);
            asset.name = name;
            return (T)asset;
        }
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient http = new HttpClient();
        readonly Task task;
        byte[] data;
        string failure;

        public WWW(string url) : this(url, null, null) { }

        /// <summary>
        /// postData is ignored and every http request is a GET, unlike Unity's WWW, which sends a
        /// POST when post data is given.
        /// </summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            task = Task.Run(async () =>
            {
                try
                {
                    if (url.StartsWith("file://"))
                    {
                        string path = url.Substring("file://".Length).Split('?')[0];
                        data = File.ReadAllBytes("/" + path.TrimStart('/'));
                        return;
                    }
                    HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, url);
                    foreach (KeyValuePair<string, string> header in headers ?? new Dictionary<string, string>())
                        request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    using (HttpResponseMessage response = await http.SendAsync(request))
                    {
                        if (response.IsSuccessStatusCode)
                            data = await response.Content.ReadAsByteArrayAsync();
                        else
                            failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                catch (Exception e)
                {
                    failure = e.Message;
                }
            });
        }

        public bool isDone => task.IsCompleted;
        public string error => failure;
        public byte[] bytes => data;
        public string text => data == null ? string.Empty : System.Text.Encoding.UTF8.GetString(data);
        public AssetBundle assetBundle => AssetBundle.FromBytes(data);

        public void Dispose() { }
    }

    public class AssetBundle : Object
    {
        readonly ZipArchive archive;

        AssetBundle(ZipArchive archive)
        {
            this.archive = archive;
        }

        internal static AssetBundle FromBytes(byte[] data)
        {
            try
            {
                return data == null ? null : new AssetBundle(new ZipArchive(new MemoryStream(data)));
            }
            catch (InvalidDataException)
            {
                return null;
            }
        }

        // The asset named after the zip entry (without its extension).
        public T LoadAsset<T>(string name) where T : Object
        {
            ZipArchiveEntry entry = archive.Entries.FirstOrDefault(e => Path.GetFileNameWithoutExtension(e.Name) == name);
            if (entry == null)
                return null;
            using (MemoryStream copy = new MemoryStream())
            {
                using (Stream s = entry.Open())
                    s.CopyTo(copy);
                return Resources.Create<T>(name, copy.ToArray());
            }
        }

        /// <summary>
        /// The argument is ignored and only the archive is closed, unlike Unity, which with true
        /// also unloads the assets loaded from the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            archive.Dispose();
        }
    }
}
