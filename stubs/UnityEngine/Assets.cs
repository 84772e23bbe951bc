// Stands in for the Unity engine: assets (TextAsset, Sprite, Texture, Texture2D) and Resources, which
// reads text from src/Resources in the build output, hands out the prefabs the host registers and
// blank placeholders for art.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
        public override string ToString() => text;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 2;
        public virtual int height { get; set; } = 2;
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    // Nothing is rendered: a texture is a blank image of its size.
    public class Texture2D : Texture
    {
        public Texture2D() { }
        /// <summary>
        /// Ignores format and mipChain, unlike Unity, which allocates the texture in that format
        /// and with mipmaps as asked.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipChain = true) { this.width = width; this.height = height; }
        /// <summary>
        /// Does nothing here, unlike Unity, which copies the rectangle from the active render
        /// target into the texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { }
        public void Apply() { }

        // A valid PNG of the texture's size, all black.
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
                for (int y = 0; y < height; y++) z.Write(new byte[1 + width * 3]);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new byte[13];
            // Always 8-bit RGB without alpha, even for an RGBA32 texture, unlike Unity's PNG of
            // such a texture.
            BE(ihdr, 0, width); BE(ihdr, 4, height); ihdr[8] = 8; ihdr[9] = 2;
            Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", raw.ToArray()); Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void BE(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var b = new byte[12 + data.Length];
            BE(b, 0, data.Length);
            for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
            data.CopyTo(b, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= b[i];
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
            }
            BE(b, 8 + data.Length, (int)~crc);
            s.Write(b);
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; } = new Texture2D();
    }

    public static class Resources
    {
        static readonly Dictionary<(Type, string), Object> placeholders = new Dictionary<(Type, string), Object>();
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type type)
        {
            if (type.IsAssignableFrom(typeof(TextAsset)))
                foreach (string ext in new[] { ".txt", ".csv", ".json", ".bytes", ".xml" })
                    if (File.Exists(Path.Combine(Root, path + ext))) return new TextAsset(File.ReadAllText(Path.Combine(Root, path + ext))) { name = Path.GetFileName(path) };
            if (type.IsAssignableFrom(typeof(GameObject))) return PlayerLoop.prefabs.TryGetValue(path, out GameObject g) && g ? g : null;
            if (type == typeof(TextAsset) || type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
            // Unlike Unity, which returns null for a missing asset, other types always get a
            // placeholder here, made once per type and path.
            if (!placeholders.TryGetValue((type, path), out Object o))
            {
                o = (Object)Activator.CreateInstance(type, true);
                o.name = Path.GetFileName(path);
                placeholders[(type, path)] = o;
            }
            return o;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = path.TrimEnd('/') + "/";
            if (typeof(T) == typeof(GameObject))
                return PlayerLoop.prefabs.Where(p => p.Key.StartsWith(dir) && p.Value).Select(p => (T)(Object)p.Value).ToArray();
            string folder = Path.Combine(Root, path);
            if (!Directory.Exists(folder)) return new T[0];
            return Directory.GetFiles(folder).Where(f => !f.EndsWith(".meta")).Select(f => Load(Path.Combine(path, Path.GetFileNameWithoutExtension(f)), typeof(T)))
                .OfType<T>().ToArray();
        }

        /// <summary>
        /// Frees nothing here; it only reports done from the next frame on.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { doneFrame = Time.frameCount + 1 };
    }
}
