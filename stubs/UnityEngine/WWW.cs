// Stand-in for the Unity engine, which is not here: downloads and asset bundles. A bundle is a zip
// archive whose entries are read as Resources reads its files.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, which caches bundles by version, this stub ignores the version and caches
    /// nothing.
    /// </summary>
    public class WWW
    {
        public string error;
        public byte[] bytes;
        public AssetBundle assetBundle;

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            // Loads at once, so the caller's yield only waits for the next frame.
            WWW www = new WWW();
            try
            {
                if (url.StartsWith("file://"))
                {
                    www.bytes = File.ReadAllBytes(url.Substring("file://".Length));
                }
                else
                {
                    using (HttpClient client = new HttpClient())
                    {
                        www.bytes = client.GetByteArrayAsync(url).GetAwaiter().GetResult();
                    }
                }
                www.assetBundle = new AssetBundle(new ZipArchive(new MemoryStream(www.bytes)));
            }
            catch (Exception e)
            {
                www.error = e.Message;
                www.bytes = null;
            }
            return www;
        }
    }

    public class AssetBundle
    {
        ZipArchive archive;

        internal AssetBundle(ZipArchive archive)
        {
            this.archive = archive;
        }

        public object mainAsset
        {
            get { return archive.Entries.Count > 0 ? ReadText(archive.Entries[0]) : null; }
        }

        public object LoadAsset(string name, Type type)
        {
            ZipArchiveEntry entry = archive.Entries.FirstOrDefault(e => e.FullName == name || Path.GetFileNameWithoutExtension(e.FullName) == name);
            if (entry == null)
            {
                return null;
            }
            if (type == typeof(Sprite))
            {
                return entry.FullName.EndsWith(".png") ? new Sprite() : null;
            }
            if (type == typeof(object) || type == typeof(string))
            {
                return ReadText(entry);
            }
            return JsonUtility.FromJson(ReadText(entry), type);
        }

        static string ReadText(ZipArchiveEntry entry)
        {
            using (StreamReader reader = new StreamReader(entry.Open()))
            {
                return reader.ReadToEnd();
            }
        }
    }

    public static class Caching
    {
        /// <summary>
        /// Fixed at true here; in Unity it reports whether the cache is ready.
        /// </summary>
        public static bool ready = true;
    }
}
