namespace Swizzler
{
    /// <summary>
    /// The managed face of the texture module: pins the callers' arrays and hands them to Module1.
    /// </summary>
    public class TextureSwizzler
    {
        public TextureSwizzler()
        {
        }

        /// <summary>
        /// Swaps the bytes of each 16-bit pair in data.
        /// </summary>
        public static unsafe void ByteSwapBuffer_Mg(byte[] data)
        {
            fixed (byte* pData = data)
            {
                Module1.ByteSwapBuffer(pData, data.Length);
            }
        }

        /// <summary>
        /// De-swizzles a GX texture of the given size and format from src into dst.
        /// </summary>
        public static unsafe bool DeSwizzleTexture_Mg(byte[] dst, byte[] src, int width, int height, GXTexFmt format)
        {
            fixed (byte* pDst = dst, pSrc = src)
            {
                return Module1.DeSwizzleTexture(pDst, pSrc, (ushort)width, (ushort)height, (int)format);
            }
        }

        /// <summary>
        /// Decodes the DXT blocks of src, in row order, into width*height RGBA texels in dst.
        /// flags: 1 = DXT1, 2 = DXT3 alpha, 4 = DXT5 alpha (16-byte blocks).
        /// </summary>
        public static unsafe void DecompressImage_Mg(byte[] dst, byte[] src, int width, int height, int flags)
        {
            int blockSize = (flags & 6) != 0 ? 16 : 8;
            byte* rgba = stackalloc byte[64];
            fixed (byte* pDst = dst, pSrc = src)
            {
                byte* block = pSrc;
                for (int y = 0; y < height; y += 4)
                {
                    for (int x = 0; x < width; x += 4, block += blockSize)
                    {
                        Module1.Decompress(rgba, block, flags);
                        for (int py = 0; py < 4 && y + py < height; py++)
                        {
                            for (int px = 0; px < 4 && x + px < width; px++)
                            {
                                byte* texel = pDst + ((y + py) * width + x + px) * 4;
                                byte* decoded = rgba + (py * 4 + px) * 4;
                                texel[0] = decoded[0];
                                texel[1] = decoded[1];
                                texel[2] = decoded[2];
                                texel[3] = decoded[3];
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies a colour delta stream (src) to an image of imageSize bytes (dst).
        /// </summary>
        public static unsafe void UnpackDelta_Mg(byte[] dst, byte[] src, int imageSize)
        {
            fixed (byte* pDst = dst, pSrc = src)
            {
                Module1.UnpackDelta(pDst, pSrc, imageSize, src.Length);
            }
        }

        /// <summary>
        /// Applies a Z delta stream (src) to an image of imageSize bytes (dst).
        /// </summary>
        public static unsafe void UnpackDeltaZ_Mg(byte[] dst, byte[] src, int imageSize)
        {
            fixed (byte* pDst = dst, pSrc = src)
            {
                Module1.UnpackDeltaZ(pDst, pSrc, imageSize, src.Length);
            }
        }
    }
}
