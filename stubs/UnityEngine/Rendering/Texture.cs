// Stand-in for the Unity engine's Texture and Texture2D (UnityEngine): sizes kept, PNG bytes loaded
// and encoded (the loaded PNG, or a real PNG of the texture's size), nothing uploaded or drawn.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14 }

    public class Texture : Object
    {
        [SerializeField] internal int widthValue = 1, heightValue = 1;

        public virtual int width { get { return widthValue; } set { widthValue = value; } }
        public virtual int height { get { return heightValue; } set { heightValue = value; } }
    }

    public class Texture2D : Texture
    {
        byte[] encoded;                  // the image bytes last loaded, returned by EncodeToPNG
        Color fill = Color.white;        // the color of a texture made without an image

        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

        Texture2D() : this(1, 1) { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            widthValue = width; heightValue = height; format = textureFormat;
        }

        // Reads the size from a PNG (or JPEG) header and keeps the bytes; false (and a red 8x8) when unreadable, as Unity.
        public bool LoadImage(byte[] data) { return LoadImage(data, false); }
        /// <summary>
        /// markNonReadable is ignored here; in Unity, true drops the texture's readable pixel copy
        /// once it is uploaded.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            // Only the size is read and the bytes kept; no pixels are decoded and format stays as
            // it was, whereas Unity decodes the image into the texture and may change its format.
            if (data != null && TryReadSize(data, out int w, out int h))
            {
                widthValue = w; heightValue = h; encoded = (byte[])data.Clone();
                return true;
            }
            widthValue = 8; heightValue = 8; encoded = null; fill = Color.red;
            return false;
        }

        // The loaded PNG as it was, else a PNG of the texture's size.
        public byte[] EncodeToPNG()
        {
            // No pixel data exists, so this gives back the loaded PNG bytes unchanged or a
            // one-color image of the texture's size in the fill color (a loaded JPEG comes back
            // that way too), where Unity encodes the texture's current pixels.
            if (encoded != null && IsPng(encoded)) return (byte[])encoded.Clone();
            return Png.Encode(Math.Max(1, widthValue), Math.Max(1, heightValue), fill);
        }

        static bool IsPng(byte[] d)
        {
            return d.Length >= 24 && d[0] == 0x89 && d[1] == (byte)'P' && d[2] == (byte)'N' && d[3] == (byte)'G';
        }

        static bool TryReadSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (IsPng(d))
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return w > 0 && h > 0;
            }
            if (d.Length > 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length)
                {
                    if (d[i] != 0xFF) { i++; continue; }
                    byte marker = d[i + 1];
                    int len = (d[i + 2] << 8) | d[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = (d[i + 5] << 8) | d[i + 6];
                        w = (d[i + 7] << 8) | d[i + 8];
                        return w > 0 && h > 0;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }
    }

    // A minimal PNG writer: 8-bit RGBA, one IDAT (zlib), CRC-32 computed here.
    static class Png
    {
        static uint[] crcTable;

        internal static byte[] Encode(int width, int height, Color c)
        {
            var raw = new MemoryStream();
            for (int y = 0; y < height; y++)
            {
                raw.WriteByte(0);   // filter: none
                for (int x = 0; x < width; x++)
                {
                    raw.WriteByte(ToByte(c.r)); raw.WriteByte(ToByte(c.g)); raw.WriteByte(ToByte(c.b)); raw.WriteByte(ToByte(c.a));
                }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            var ihdr = new byte[13];
            Put(ihdr, 0, (uint)width); Put(ihdr, 4, (uint)height);
            ihdr[8] = 8; ihdr[9] = 6; ihdr[10] = 0; ihdr[11] = 0; ihdr[12] = 0;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static byte ToByte(float f) { return (byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255f); }

        static void Put(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            Put(head, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = Crc(head, 4, 4, 0xFFFFFFFFu);
            crc = Crc(data, 0, data.Length, crc) ^ 0xFFFFFFFFu;
            var tail = new byte[4];
            Put(tail, 0, crc);
            s.Write(tail, 0, 4);
        }

        static uint Crc(byte[] b, int start, int count, uint crc)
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
            for (int i = start; i < start + count; i++) crc = crcTable[(crc ^ b[i]) & 0xFF] ^ (crc >> 8);
            return crc;
        }
    }
}
