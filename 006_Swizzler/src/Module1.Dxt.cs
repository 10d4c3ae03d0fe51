using System;
using swizzle;

/// <summary>
/// The members of Module1 that its texture code calls: the CMPR untiler, the DXT colour and
/// alpha block decoders and the colour channel swizzle.
/// </summary>
internal partial class Module1
{
    /// <summary>
    /// Untiles a GX CMPR texture into plain DXT1 blocks in row order. GX stores 8x8 tiles, each
    /// holding four 8-byte DXT1 blocks (top left, top right, bottom left, bottom right) with
    /// big-endian colour words and the texels of each index byte in reverse order.
    /// </summary>
    internal unsafe static bool DeSwizzleCmprTexture(byte* p_pDstTexBuffer, byte* p_pSrcTexBuffer, ushort p_uiTextureWidth, ushort p_uiTextureHeight)
    {
        if (p_pDstTexBuffer == null || p_pSrcTexBuffer == null)
        {
            return false;
        }
        int blocksWide = (p_uiTextureWidth + 3) / 4;
        int blocksHigh = (p_uiTextureHeight + 3) / 4;
        byte* src = p_pSrcTexBuffer;
        for (int tileY = 0; tileY < blocksHigh; tileY += 2)
        {
            for (int tileX = 0; tileX < blocksWide; tileX += 2)
            {
                for (int sub = 0; sub < 4; sub++, src += 8)
                {
                    int blockX = tileX + (sub & 1);
                    int blockY = tileY + (sub >> 1);
                    if (blockX >= blocksWide || blockY >= blocksHigh)
                    {
                        continue;
                    }
                    byte* dst = p_pDstTexBuffer + (blockY * blocksWide + blockX) * 8;
                    *(ushort*)dst = SwapBytesU16((ushort*)src);
                    *(ushort*)(dst + 2) = SwapBytesU16((ushort*)(src + 2));
                    for (int i = 4; i < 8; i++)
                    {
                        dst[i] = src[i];
                        S3TC1ReverseByte(dst + i);
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Decodes a DXT colour block (two little-endian RGB565 colours and 32 bits of 2-bit
    /// indices, first texel in the low bits) into 16 RGBA texels. A DXT1 block whose first colour
    /// is not above the second has three colours and a transparent black.
    /// </summary>
    internal unsafe static void DecompressColour(byte* rgba, void* block, bool isDxt1)
    {
        byte* bytes = (byte*)block;
        byte* codes = stackalloc byte[16];
        int a = DecodeRgb565Colour(bytes, codes);
        int b = DecodeRgb565Colour(bytes + 2, codes + 4);
        for (int i = 0; i < 3; i++)
        {
            int c = codes[i];
            int d = codes[4 + i];
            if (isDxt1 && a <= b)
            {
                codes[8 + i] = (byte)((c + d) / 2);
                codes[12 + i] = 0;
            }
            else
            {
                codes[8 + i] = (byte)((2 * c + d) / 3);
                codes[12 + i] = (byte)((c + 2 * d) / 3);
            }
        }
        codes[8 + 3] = byte.MaxValue;
        codes[12 + 3] = (byte)((isDxt1 && a <= b) ? 0 : byte.MaxValue);
        for (int i = 0; i < 16; i++)
        {
            int index = (bytes[4 + i / 4] >> (2 * (i % 4))) & 3;
            for (int j = 0; j < 4; j++)
            {
                rgba[4 * i + j] = codes[4 * index + j];
            }
        }
    }

    /// <summary>
    /// Decodes a DXT5 alpha block (two alphas, then 48 bits of 3-bit indices, first texel in the
    /// low bits) into the alpha bytes of 16 RGBA texels.
    /// </summary>
    internal unsafe static void DecompressAlphaDxt5(byte* rgba, void* block)
    {
        byte* bytes = (byte*)block;
        int alpha0 = bytes[0];
        int alpha1 = bytes[1];
        byte* codes = stackalloc byte[8];
        codes[0] = (byte)alpha0;
        codes[1] = (byte)alpha1;
        if (alpha0 <= alpha1)
        {
            for (int i = 1; i < 5; i++)
            {
                codes[1 + i] = (byte)(((5 - i) * alpha0 + i * alpha1) / 5);
            }
            codes[6] = 0;
            codes[7] = byte.MaxValue;
        }
        else
        {
            for (int i = 1; i < 7; i++)
            {
                codes[1 + i] = (byte)(((7 - i) * alpha0 + i * alpha1) / 7);
            }
        }
        ulong bits = 0;
        for (int i = 0; i < 6; i++)
        {
            bits |= (ulong)bytes[2 + i] << (8 * i);
        }
        for (int i = 0; i < 16; i++)
        {
            rgba[4 * i + 3] = codes[(int)(bits >> (3 * i)) & 7];
        }
    }

    /// <summary>
    /// Reorders the four bytes of a texel from the eSrc channel order to the eTgt one.
    /// </summary>
    internal unsafe static uint SwizzleColor(uint* texel, EColorSwizzle eSrc, EColorSwizzle eTgt)
    {
        string src = eSrc.ToString();
        string tgt = eTgt.ToString();
        uint value = *texel;
        uint result = 0u;
        // Each name lists the channels from the most significant byte down.
        for (int i = 0; i < 4; i++)
        {
            int from = src.IndexOf(tgt[tgt.Length - 4 + i], src.Length - 4);
            uint channel = (value >> (8 * (3 - (from - (src.Length - 4))))) & 0xFFu;
            result |= channel << (8 * (3 - i));
        }
        return result;
    }
}
