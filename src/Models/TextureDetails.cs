using UnityEngine;

namespace CardCreator.Models
{
    /// <summary>
    /// A rough memory estimate of a texture, used for memory accounting.
    /// </summary>
    public class TextureDetails
    {
        #region Public properties

        public bool IsCubeMap { get; private set; }
        public int MemSizeKB { get; private set; }
        public Texture Texture { get; private set; }
        public TextureFormat TextureFormat { get; private set; }
        public int MipMapCount { get; private set; }

        #endregion

        #region Constructors

        public TextureDetails(Texture texture)
        {
            Texture = texture;
            // This works with a null texture and gives 0 KB, which DropTexture relies on.
            IsCubeMap = texture is Cubemap;
            var memorySize = CalculateTextureSizeBytes(texture);
            var textureFormat = TextureFormat.RGBA32;
            var mipMapCount = 1;
            if (texture != null)
            {
                if (texture is Texture2D)
                {
                    textureFormat = (texture as Texture2D).format;
                    mipMapCount = (texture as Texture2D).mipmapCount;
                }
                else if (texture is Cubemap)
                {
                    textureFormat = (texture as Cubemap).format;
                    // Cubemap memory is overwritten here with 8 bytes per pixel of one face,
                    // replacing the per-format estimate.
                    memorySize = 8 * texture.height * texture.width;
                }
                else if (texture is Texture2DArray)
                {
                    textureFormat = (texture as Texture2DArray).format;
                    // Texture arrays are always counted as 10 mip levels, not read from the
                    // texture.
                    mipMapCount = 10;
                }
            }
            // Integer division rounds down, so textures under 1024 bytes report 0 KB.
            MemSizeKB = memorySize / 1024;
            TextureFormat = textureFormat;
            MipMapCount = mipMapCount;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Returns number of bits per pixel for this texture format.
        /// </summary>
        private int GetBitsPerPixel(TextureFormat format)
        {
            switch (format)
            {
                case TextureFormat.Alpha8: //  Alpha-only texture format, 8 bit integer
                    return 8;
                case TextureFormat.ARGB4444: //  A 16 bits/pixel texture format. Texture stores color with an alpha channel.
                    return 16;
                case TextureFormat.RGB24:   // A color texture format, 8 bits per channel.
                    return 24;
                case TextureFormat.RGBA32:  //Color with alpha texture format, 8 bits per channel.
                    return 32;
                case TextureFormat.ARGB32:  //Color with alpha texture format, 8 bits per channel.
                    return 32;
                case TextureFormat.RGB565:  //   A 16 bit color texture format.
                    return 16;
                case TextureFormat.R16:     //  Single channel (R) texture format, 16 bit integer.
                    return 16;
                case TextureFormat.DXT1:    // Compressed color texture format.
                    return 4;
                case TextureFormat.DXT5:    // Compressed color with alpha channel texture format.
                    return 8;
                case TextureFormat.RGBA4444: //  Color and alpha texture format, 4 bit per channel.
                    return 16;
                case TextureFormat.BGRA32:  //  Color with alpha texture format, 8 bits per channel.
                    return 32;
                case TextureFormat.RHalf:   //  Scalar (R) texture format, 16 bit floating point.
                    return 16;
                case TextureFormat.RGHalf:  //  Two channel (RG) texture format, 16 bit floating point per channel.
                    return 32;
                case TextureFormat.RGBAHalf:    //  RGB color and alpha texture format, 16 bit floating point per channel.
                    return 64;
                case TextureFormat.RFloat:  //    Scalar (R) texture format, 32 bit floating point.
                    return 32;
                case TextureFormat.RGFloat:     //Two channel (RG) texture format, 32 bit floating point per channel.
                    return 64;
                case TextureFormat.RGBAFloat:   //RGB color and alpha texture format, 32-bit floats per channel.
                    return 128;
                case TextureFormat.PVRTC_RGB2:  // PowerVR compressed color texture format, 2 bits per pixel.
                    return 2;
                case TextureFormat.PVRTC_RGBA2: // PowerVR compressed color with alpha texture format, 2 bits per pixel.
                    return 2;
                case TextureFormat.PVRTC_RGB4:  // PowerVR compressed color texture format, 4 bits per pixel.
                    return 4;
                case TextureFormat.PVRTC_RGBA4: // PowerVR compressed color with alpha texture format, 4 bits per pixel.
                    return 4;
                case TextureFormat.ETC_RGB4:    // ETC compressed color texture format.
                    return 4;
                case TextureFormat.ETC2_RGBA8:  // ETC2 compressed color with alpha channel texture format.
                    return 8;
                // Formats not listed count as 0 bits, so their estimated size is 0.
                default:	// Unknown or unknown compression format. 
                    return 0;
            }
        }

        private int CalculateTextureSizeBytes(Texture texture)
        {
            int result = 0;
            if (texture != null)
            {
                int width = texture.width;
                int height = texture.height;
                if (texture is Texture2D)
                {
                    var tex = texture as Texture2D;
                    var bitsPerPixel = GetBitsPerPixel(tex.format);
                    var mipMapCount = tex.mipmapCount;
                    // Each mip level is half the size on both sides. For 256x256 RGBA32 with 3
                    // mips: 262144 + 65536 + 16384 bytes.
                    for (int i = 1; i <= mipMapCount; ++i)
                    {
                        result += (width * height * bitsPerPixel) / 8;
                        width = width / 2;
                        height = height / 2;
                    }
                }
                if (texture is Texture2DArray)
                {
                    var arr = texture as Texture2DArray;
                    var bitsPerPixel = GetBitsPerPixel(arr.format);
                    var mipMapCount = 10;
                    int tmpResult = 0;
                    for (int i = 1; i <= mipMapCount; ++i)
                    {
                        tmpResult += (width * height * bitsPerPixel) / 8;
                        width = width / 2;
                        height = height / 2;
                    }
                    result = tmpResult * arr.depth;
                }
                if (texture is Cubemap)
                {
                    var cube = texture as Cubemap;
                    var bitsPerPixel = GetBitsPerPixel(cube.format);
                    // Six faces at full size, with no mip levels counted.
                    result = (width * height * 6 * bitsPerPixel) / 8;
                }
            }

            return result;
        }

        #endregion
    }
}
