// Plain stand-in for UnityEngine's asset types (Sprite, Texture, Texture2D, ImageConversion,
// Material, TextAsset). Texture2D.EncodeToPNG writes a real PNG (RGBA, 8 bits per channel).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's asset types as plain data holders: Texture2D keeps its pixels in memory,
    /// and EncodeToPNG writes them as rows from the top down into one zlib stream, framed in chunks
    /// that each end with a CRC-32.
    /// </summary>
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    public class Sprite : Object { }

    public class Texture : Object
    {
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    /// <summary>Pixels kept as Colors, row 0 at the bottom; Apply has nothing to upload.</summary>
    public class Texture2D : Texture
    {
        readonly Color[] pixels;
        readonly int w, h;

        public Texture2D(int width, int height)
        {
            w = Math.Max(0, width); h = Math.Max(0, height);
            pixels = new Color[w * h];
        }

        public override int width { get => w; set { } }
        public override int height { get => h; set { } }
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < w && y < h) pixels[y * w + x] = color; }
        /// <summary>
        /// Here coordinates outside the texture are always clamped to the edge, unlike Unity, where
        /// they follow the texture's wrap mode (repeat by default). A texture with no pixels reads
        /// as default, a colour with every channel at zero.
        /// </summary>
        public Color GetPixel(int x, int y) =>
            w == 0 || h == 0 ? default : pixels[Mathf.Clamp(y, 0, h - 1) * w + Mathf.Clamp(x, 0, w - 1)];
        public void Apply() { }
    }

    public static class ImageConversion
    {
        static uint[] crcTable;

        /// <summary>PNG of the texture: colour type 6 (RGBA), 8 bits, top row first.</summary>
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            int w = tex.width, h = tex.height;
            var raw = new byte[(w * 4 + 1) * h];
            int i = 0;
            for (int y = h - 1; y >= 0; y--)
            {
                raw[i++] = 0; // filter: none
                for (int x = 0; x < w; x++)
                {
                    var c = tex.GetPixel(x, y);
                    raw[i++] = ToByte(c.r); raw[i++] = ToByte(c.g); raw[i++] = ToByte(c.b); raw[i++] = ToByte(c.a);
                }
            }
            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);

            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A });
            var header = new byte[13];
            PutBE(header, 0, (uint)w); PutBE(header, 4, (uint)h);
            header[8] = 8; header[9] = 6; // bit depth, colour type; compression, filter, interlace 0
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static byte ToByte(float f) => (byte)Math.Round(Mathf.Clamp01(f) * 255f);

        static void PutBE(byte[] b, int at, uint v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var body = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type, 0, 4, body, 0);
            Buffer.BlockCopy(data, 0, body, 4, data.Length);
            var word = new byte[4];
            PutBE(word, 0, (uint)data.Length); s.Write(word);
            s.Write(body);
            PutBE(word, 0, Crc32(body)); s.Write(word);
        }

        static uint Crc32(byte[] data)
        {
            if (crcTable == null)
            {
                var t = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    t[n] = c;
                }
                crcTable = t;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (var b in data) crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFFu;
        }
    }

    /// <summary>Holds the values set on it; a property never set reads as zero.</summary>
    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            foreach (var kv in source.colors) colors[kv.Key] = kv.Value;
            foreach (var kv in source.floats) floats[kv.Key] = kv.Value;
            foreach (var kv in source.textures) textures[kv.Key] = kv.Value;
        }

        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : default;
        public void SetColor(string name, Color value) => colors[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var f) ? f : 0f;
        public void SetFloat(string name, float value) => floats[name] = value;
        public Texture GetTexture(string name) => textures.TryGetValue(name, out var t) ? t : null;
        public void SetTexture(string name, Texture value) => textures[name] = value;
    }

    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset(string name, byte[] bytes) { this.name = name; data = bytes ?? new byte[0]; }
        public TextAsset(string text) : this("", Encoding.UTF8.GetBytes(text ?? "")) { }

        public byte[] bytes => (byte[])data.Clone();
        /// <summary>The bytes as UTF-8 (a leading byte order mark dropped).</summary>
        public string text
        {
            get
            {
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }
        public override string ToString() => text;
    }
}
