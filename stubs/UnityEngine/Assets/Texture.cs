// Stand-in for the Unity engine (UnityEngine): Texture and its kinds. Texture2D keeps real pixels
// (Color32, row 0 at the bottom, as in Unity) and reads and writes PNG/JPG through SkiaSharp.
using System;
using SkiaSharp;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;

        public virtual int width
        {
            get { return m_Width; }
        }

        public virtual int height
        {
            get { return m_Height; }
        }

        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;

        /// <summary>The pixel buffer that Graphics.Blit and ReadPixels copy, or null.</summary>
        internal virtual Color32[] PixelBuffer
        {
            get { return null; }
        }
    }

    public sealed class Texture2D : Texture
    {
        private Color32[] m_Pixels;
        private bool m_MipChain;
        private bool m_Readable = true;

        public Texture2D(int width, int height)
            : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            // Pixels are always kept as Color32, whatever the format. Unity stores them in that
            // format, so there an RGB24 or Alpha8 texture drops channels that this stub keeps.
            format = textureFormat;
            m_MipChain = mipChain;
            Allocate(width, height);
        }

        public TextureFormat format { get; private set; }

        public int mipmapCount
        {
            get
            {
                if (!m_MipChain)
                {
                    return 1;
                }
                int count = 1;
                for (int size = Math.Max(m_Width, m_Height); size > 1; size /= 2)
                {
                    count++;
                }
                return count;
            }
        }

        internal override Color32[] PixelBuffer
        {
            get { return m_Pixels; }
        }

        internal override Object CloneAsset()
        {
            Texture2D copy = (Texture2D)base.CloneAsset();
            copy.m_Pixels = (Color32[])m_Pixels.Clone();
            return copy;
        }

        private void Allocate(int width, int height)
        {
            m_Width = Math.Max(0, width);
            m_Height = Math.Max(0, height);
            m_Pixels = new Color32[m_Width * m_Height];
        }

        private void CheckReadable()
        {
            if (!m_Readable)
            {
                throw new UnityException("Texture '" + name + "' is not readable, the texture memory can not be accessed from scripts. You can make the texture readable in the Texture Import Settings.");
            }
        }

        public Color32[] GetPixels32()
        {
            CheckReadable();
            return (Color32[])m_Pixels.Clone();
        }

        public Color[] GetPixels()
        {
            return GetPixels(0, 0, m_Width, m_Height);
        }

        /// <summary>A block of pixels, rows from the bottom.</summary>
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            CheckReadable();
            CheckBlock(x, y, blockWidth, blockHeight);
            Color[] block = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; row++)
            {
                for (int col = 0; col < blockWidth; col++)
                {
                    block[row * blockWidth + col] = m_Pixels[(y + row) * m_Width + x + col];
                }
            }
            return block;
        }

        public void SetPixels32(Color32[] colors)
        {
            SetPixels32(0, 0, m_Width, m_Height, colors);
        }

        public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors)
        {
            CheckReadable();
            CheckBlock(x, y, blockWidth, blockHeight);
            CheckLength(colors.Length, blockWidth * blockHeight);
            for (int row = 0; row < blockHeight; row++)
            {
                Array.Copy(colors, row * blockWidth, m_Pixels, (y + row) * m_Width + x, blockWidth);
            }
        }

        public void SetPixels(Color[] colors)
        {
            SetPixels(0, 0, m_Width, m_Height, colors);
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            CheckReadable();
            CheckBlock(x, y, blockWidth, blockHeight);
            CheckLength(colors.Length, blockWidth * blockHeight);
            for (int row = 0; row < blockHeight; row++)
            {
                for (int col = 0; col < blockWidth; col++)
                {
                    m_Pixels[(y + row) * m_Width + x + col] = colors[row * blockWidth + col];
                }
            }
        }

        private void CheckBlock(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > m_Width || y + blockHeight > m_Height)
            {
                throw new ArgumentException("Texture rectangle is out of bounds (" + x + " + " + blockWidth + " > " + m_Width + " or " + y + " + " + blockHeight + " > " + m_Height + ")");
            }
        }

        private static void CheckLength(int given, int needed)
        {
            if (given < needed)
            {
                throw new ArgumentException("Array size must be at least width*height");
            }
        }

        /// <summary>Uploads to the GPU in Unity; the pixels here are already where they're read from.</summary>
        public void Apply()
        {
            Apply(true, false);
        }

        public void Apply(bool updateMipmaps)
        {
            Apply(updateMipmaps, false);
        }

        public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
        {
            // Unity also frees the texture's CPU copy when makeNoLongerReadable is true. Here the
            // pixels stay, and only the methods that call CheckReadable throw. The updateMipmaps
            // argument is ignored because no mip levels are stored.
            if (makeNoLongerReadable)
            {
                m_Readable = false;
            }
        }

        /// <summary>Copies a block of the active RenderTexture (nothing when none is active) to (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            ReadPixels(source, destX, destY, true);
        }

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            RenderTexture active = RenderTexture.active;
            if (active == null)
            {
                // Unity reads from the screen when no RenderTexture is active.
                return;
            }
            Color32[] from = active.PixelBuffer;
            int sx0 = (int)source.x;
            int sy0 = (int)source.y;
            for (int row = 0; row < (int)source.height; row++)
            {
                for (int col = 0; col < (int)source.width; col++)
                {
                    int sx = sx0 + col;
                    int sy = sy0 + row;
                    int dx = destX + col;
                    int dy = destY + row;
                    // Pixels outside either texture are skipped without any message, whereas Unity
                    // logs an error when the rectangle reaches outside the source. The
                    // recalculateMipMaps argument is ignored.
                    if (sx >= 0 && sy >= 0 && sx < active.width && sy < active.height && dx >= 0 && dy >= 0 && dx < m_Width && dy < m_Height)
                    {
                        m_Pixels[dy * m_Width + dx] = from[sy * active.width + sx];
                    }
                }
            }
        }

        /// <summary>Decodes PNG or JPG data and takes its size and pixels; false if the data is no image.</summary>
        public bool LoadImage(byte[] data)
        {
            return LoadImage(data, false);
        }

        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length == 0)
            {
                return false;
            }
            SKBitmap decoded;
            using (SKCodec codec = SKCodec.Create(new SKMemoryStream(data)))
            {
                if (codec == null)
                {
                    return false;
                }
                format = codec.EncodedFormat == SKEncodedImageFormat.Jpeg ? TextureFormat.RGB24 : TextureFormat.RGBA32;
                SKImageInfo info = new SKImageInfo(codec.Info.Width, codec.Info.Height, SKColorType.Rgba8888, SKAlphaType.Unpremul);
                decoded = new SKBitmap(info);
                SKCodecResult result = codec.GetPixels(info, decoded.GetPixels());
                if (result != SKCodecResult.Success && result != SKCodecResult.IncompleteInput)
                {
                    decoded.Dispose();
                    return false;
                }
            }
            using (decoded)
            {
                Allocate(decoded.Width, decoded.Height);
                byte[] bytes = decoded.Bytes;
                for (int y = 0; y < m_Height; y++)
                {
                    int sourceRow = (m_Height - 1 - y) * m_Width * 4;
                    for (int x = 0; x < m_Width; x++)
                    {
                        int i = sourceRow + x * 4;
                        m_Pixels[y * m_Width + x] = new Color32(bytes[i], bytes[i + 1], bytes[i + 2], bytes[i + 3]);
                    }
                }
            }
            m_Readable = !markNonReadable;
            return true;
        }

        public byte[] EncodeToPNG()
        {
            return Encode(SKEncodedImageFormat.Png, 100);
        }

        public byte[] EncodeToJPG()
        {
            return EncodeToJPG(75);
        }

        public byte[] EncodeToJPG(int quality)
        {
            return Encode(SKEncodedImageFormat.Jpeg, Mathf.Clamp(quality, 1, 100));
        }

        private byte[] Encode(SKEncodedImageFormat encodedFormat, int quality)
        {
            CheckReadable();
            if (m_Width == 0 || m_Height == 0)
            {
                return null;
            }
            SKAlphaType alpha = encodedFormat == SKEncodedImageFormat.Jpeg ? SKAlphaType.Opaque : SKAlphaType.Unpremul;
            using (SKBitmap bitmap = new SKBitmap(new SKImageInfo(m_Width, m_Height, SKColorType.Rgba8888, alpha)))
            {
                byte[] bytes = new byte[m_Width * m_Height * 4];
                for (int y = 0; y < m_Height; y++)
                {
                    int targetRow = (m_Height - 1 - y) * m_Width * 4;
                    for (int x = 0; x < m_Width; x++)
                    {
                        Color32 c = m_Pixels[y * m_Width + x];
                        int i = targetRow + x * 4;
                        bytes[i] = c.r;
                        bytes[i + 1] = c.g;
                        bytes[i + 2] = c.b;
                        bytes[i + 3] = encodedFormat == SKEncodedImageFormat.Jpeg ? (byte)255 : c.a;
                    }
                }
                System.Runtime.InteropServices.Marshal.Copy(bytes, 0, bitmap.GetPixels(), bytes.Length);
                using (SKData encoded = bitmap.Encode(encodedFormat, quality))
                {
                    return encoded != null ? encoded.ToArray() : null;
                }
            }
        }
    }

    public sealed class Texture2DArray : Texture
    {
        /// <summary>
        /// No pixel data is stored and mipChain is ignored. PixelBuffer stays null, so
        /// Graphics.Blit copies nothing from this texture.
        /// </summary>
        public Texture2DArray(int width, int height, int depth, TextureFormat textureFormat, bool mipChain)
        {
            m_Width = width;
            m_Height = height;
            this.depth = depth;
            format = textureFormat;
        }

        public int depth { get; private set; }

        public TextureFormat format { get; private set; }
    }

    public sealed class Cubemap : Texture
    {
        public Cubemap(int width, TextureFormat textureFormat, bool mipChain)
        {
            m_Width = width;
            m_Height = width;
            format = textureFormat;
        }

        public TextureFormat format { get; private set; }
    }

    /// <summary>A render target: a blank pixel buffer that Graphics.Blit fills and ReadPixels reads.</summary>
    public class RenderTexture : Texture
    {
        private readonly Color32[] m_Pixels;

        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
            this.depth = depth;
            m_Pixels = new Color32[Math.Max(0, width) * Math.Max(0, height)];
        }

        public static RenderTexture active { get; set; }

        public int depth { get; set; }

        internal override Color32[] PixelBuffer
        {
            get { return m_Pixels; }
        }

        public static RenderTexture GetTemporary(int width, int height)
        {
            return GetTemporary(width, height, 0);
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
        {
            // Unity hands out these textures from a pool that ReleaseTemporary refills. Here each
            // call makes a new texture, and ReleaseTemporary only clears active when it points at
            // the given texture.
            return new RenderTexture(width, height, depthBuffer);
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (active == temp)
            {
                active = null;
            }
        }
    }

    public static class Graphics
    {
        /// <summary>Copies the source's pixels into dest, scaled to its size (nearest pixel).</summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
            if (source == null || dest == null)
            {
                // Unity draws to the screen when dest is null, but this stub returns without
                // drawing. The source's filterMode is not consulted either.
                return;
            }
            Color32[] from = source.PixelBuffer;
            Color32[] to = dest.PixelBuffer;
            if (from == null || source.width == 0 || source.height == 0)
            {
                return;
            }
            for (int y = 0; y < dest.height; y++)
            {
                int sy = y * source.height / dest.height;
                for (int x = 0; x < dest.width; x++)
                {
                    to[y * dest.width + x] = from[sy * source.width + x * source.width / dest.width];
                }
            }
        }
    }
}
