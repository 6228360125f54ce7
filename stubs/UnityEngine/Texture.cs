// Stand-in for the Unity engine (not the real engine): Texture, Texture2D and RenderTexture keep their size,
// settings and pixels; nothing is drawn.
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public float mipMapBias { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] m_pixels;

        public Texture2D(int width, int height)
        {
            base.width = width;
            base.height = height;
            m_pixels = new Color[width * height];
        }

        /// <summary>
        /// Out-of-range coordinates are always clamped to the nearest edge pixel, so x = -3 reads
        /// column 0. Unity instead clamps or repeats them according to the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) { return m_pixels[Clamp(y, height) * width + Clamp(x, width)]; }
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) m_pixels[y * width + x] = color; }
        // Uploads to the graphics card in the engine; nothing to do here.
        public void Apply() { }
        /// <summary>
        /// Does nothing here, and updateMipmaps is ignored. In Unity this uploads the pixels and,
        /// when true, rebuilds the mipmap levels.
        /// </summary>
        public void Apply(bool updateMipmaps) { }

        // An 8-bit RGBA PNG of the pixels (the texture's rows go bottom-up, the file's top-down).
        public byte[] EncodeToPNG()
        {
            MemoryStream raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    Color32 c = m_pixels[y * width + x];
                    raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a);
                }
            }
            MemoryStream packed = new MemoryStream();
            using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Optimal, true)) raw.WriteTo(z);
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, width);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
            header[8] = 8; header[9] = 6;
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", packed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] buffer = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(buffer, data.Length);
            s.Write(buffer, 0, 4);
            byte[] typeAndData = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) typeAndData[i] = (byte)type[i];
            Array.Copy(data, 0, typeAndData, 4, data.Length);
            s.Write(typeAndData, 0, typeAndData.Length);
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in typeAndData)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            }
            BinaryPrimitives.WriteUInt32BigEndian(buffer, crc ^ 0xFFFFFFFFu);
            s.Write(buffer, 0, 4);
        }

        static int Clamp(int v, int size) { return v < 0 ? 0 : (v >= size ? size - 1 : v); }

        internal override Object CloneAsset()
        {
            Texture2D copy = (Texture2D)base.CloneAsset();
            copy.m_pixels = (Color[])m_pixels.Clone();
            return copy;
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            base.width = width;
            base.height = height;
            this.depth = depth;
            this.format = format;
        }

        public static RenderTexture active { get; set; }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public bool useMipMap { get; set; }
        public bool generateMips { get; set; }
        public bool IsCreated() { return m_created; }
        /// <summary>
        /// Only sets a flag and always reports success. Unity allocates the texture on the graphics
        /// card here and can return false; Release likewise only clears the flag.
        /// </summary>
        public bool Create() { m_created = true; return true; }
        public void Release() { m_created = false; }
        public void DiscardContents() { }
        public void DiscardContents(bool discardColor, bool discardDepth) { }
        public void MarkRestoreExpected() { }

        bool m_created;
    }

    /// <summary>
    /// Holds just three of the engine's formats, numbered as Unity numbers them.
    /// </summary>
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, Default = 7 }
}
