/*
 * Converts texture data between a linear, row-major layout and a tiled layout chosen by the GX
 * texture format's bit depth. It also expands packed 16-bit, 8-bit and 4-bit pixels to 32-bit
 * words with alpha in the top byte, decodes an alpha block and a 565 colour, and unpacks two
 * run-length "delta" streams. SwizzleTexture and DeSwizzleTexture look up the depth with
 * GetGXBitsPerPixel and pass the same buffers and size to one per-depth routine. The bulk Expand*
 * loops call the per-pixel ExpandPixel* helpers. No state is shared: every method is static and
 * works only on caller-supplied unmanaged buffers, which the caller must size, since only null
 * pointers are checked.
 */
using System.Runtime.InteropServices;
using swizzle;

internal partial class Module1
{
    /// <summary>
    /// Splits the value into 5-bit red (bits 11–15), 6-bit green (bits 5–10) and 5-bit blue (bits
    /// 0–4). It widens each to 8 bits by copying its top bits into the freed low bits, so full
    /// scale stays full scale. Red goes to bits 16–23, green to 8–15 and blue to 0–7, with alpha
    /// forced to 0xFF.
    /// </summary>
    internal static uint ExpandPixelRGB565_RGBA8(ushort pixel)
    {
        uint red = (uint)((pixel >> 11) & 0x1F);
        uint green = (uint)((pixel >> 5) & 0x3F);
        uint blue = (uint)(pixel & 0x1F);
        // Example: 0xF800 gives red 31, and 31 << 3 | 31 >> 2 = 248 | 7 = 255, so the result is
        // 0xFFFF0000. A green of 63 widens to 252 | 3 = 255.
        return 0xFF000000u | ((red << 3 | red >> 2) << 16) | ((green << 2 | green >> 4) << 8) | (blue << 3 | blue >> 2);
    }

    /// <summary>
    /// Bit 15 chooses between two packings. When it is set, the pixel is opaque with three 5-bit
    /// channels at bits 10, 5 and 0. When it is clear, a 3-bit alpha sits at bits 12–14 and three
    /// 4-bit channels at bits 8, 4 and 0. Either way the result packs alpha, red, green and blue
    /// from the high byte down.
    /// </summary>
    internal static uint ExpandPixelRGB5A3_RGBA8(ushort pixel)
    {
        byte alpha;
        byte red;
        byte green;
        byte blue;
        if ((pixel & 0x8000) != 0)
        {
            alpha = byte.MaxValue;
            red = (byte)((pixel >> 10) & 0x1F);
            red = (byte)(red << 3 | red >> 2);
            green = (byte)((pixel >> 5) & 0x1F);
            green = (byte)(green << 3 | green >> 2);
            blue = (byte)(pixel & 0x1F);
            blue = (byte)(blue << 3 | blue >> 2);
        }
        else
        {
            // The 3-bit alpha is widened by repeating its bits: 7 gives 224 | 28 | 3 = 255, 1
            // gives 32 | 4 | 0 = 36, and 0 stays 0.
            alpha = (byte)((pixel >> 12) & 7);
            alpha = (byte)(alpha << 5 | alpha << 2 | alpha >> 1);
            red = (byte)((pixel >> 8) & 0xF);
            // Each 4-bit channel is widened by copying the nibble into both halves of the byte, so
            // 0xF becomes 0xFF and 0x8 becomes 0x88.
            red = (byte)(red << 4 | red);
            green = (byte)((pixel >> 4) & 0xF);
            green = (byte)(green << 4 | green);
            blue = (byte)(pixel & 0xF);
            blue = (byte)(blue << 4 | blue);
        }
        return (uint)(alpha << 24 | red << 16 | green << 8 | blue);
    }

    /// <summary>
    /// The high byte is the intensity, copied into the three low bytes of the result. The low byte
    /// becomes the top (alpha) byte. Example: 0x80FF gives intensity 0x80 and alpha 0xFF, so the
    /// result is 0xFF808080.
    /// </summary>
    internal static uint ExpandPixelIA8_RGBA8(ushort pixel)
    {
        byte intensity = (byte)((uint)pixel >> 8);
        return (uint)(((((byte)pixel << 8) | intensity) << 8 | intensity) << 8 | intensity);
    }

    internal static uint ExpandPixelI8_RGBA8(byte pixel)
    {
        // The OR with 0xFFFFFF00 puts ones above the value, and the later left shifts push all but
        // one of those 0xFF bytes out of the 32 bits. Example: 0x80 becomes 0xFFFFFF80, then
        // 0xFFFF8080, then 0xFF808080, an opaque grey. The mixed uint/int OR widens to long, and
        // the cast back to uint keeps the low 32 bits.
        return (uint)((((pixel | 0xFFFFFF00u) << 8) | pixel) << 8 | (int)pixel);
    }

    /// <summary>
    /// The high nibble shifted left by one becomes the intensity in the three low bytes. The low
    /// nibble shifted left by one becomes the top byte, so each channel ranges 0–30. Example: 0xF8
    /// gives intensity 15 &lt;&lt; 1 = 30 and top byte 8 &lt;&lt; 1 = 16, so the result is
    /// 0x101E1E1E.
    /// </summary>
    internal static uint ExpandPixelIA4_RGBA8(byte pixel)
    {
        byte intensity = (byte)((uint)pixel >> 4 << 1);
        return (uint)((((byte)((pixel & 0xF) << 1) << 8 | intensity) << 8 | intensity) << 8 | intensity);
    }

    /// <summary>
    /// Only the low nibble is read. It is shifted left by one into the three low bytes, and the top
    /// byte is 0xFF by the same trick as the I8 helper. Example: 0x0F gives 30, so the result is
    /// 0xFF1E1E1E. A high nibble in the input has no effect.
    /// </summary>
    internal static uint ExpandPixelI4_RGBA8(byte pixel)
    {
        byte intensity = (byte)((pixel & 0xFu) << 1);
        return (uint)((((intensity | 0xFFFFFF00u) << 8) | intensity) << 8 | (int)intensity);
    }

    /// <summary>
    /// Maps a format to its bit depth: 4, 8, 16 or 32, or 0 for values not listed. CMPR returns 1,
    /// which is a code rather than a depth. The tile helpers and both dispatchers key on these five
    /// numbers, so a new format must be placed in the right group here for them to handle it.
    /// </summary>
    internal static ushort GetGXBitsPerPixel(GXTexFmt gxTexFmt)
    {
        switch (gxTexFmt)
        {
            default:
                return 0;
            case GXTexFmt.kGXTF_I4:
            case GXTexFmt.kGXTF_R4:
            case GXTexFmt.kGXTF_Z4:
                return 4;
            case GXTexFmt.kGXTF_I8:
            case GXTexFmt.kGXTF_IA4:
            case GXTexFmt.kGXTF_Z8:
            case GXTexFmt.kGXTF_RA4:
            case GXTexFmt.kGXTF_A8:
            case GXTexFmt.kGXTF_R8:
            case GXTexFmt.kGXTF_G8:
            case GXTexFmt.kGXTF_B8:
            case GXTexFmt.kGXTF_Z8M:
            case GXTexFmt.kGXTF_Z8L:
                return 8;
            case GXTexFmt.kGXTF_IA8:
            case GXTexFmt.kGXTF_RGB565:
            case GXTexFmt.kGXTF_RGB5A3:
            case GXTexFmt.kGXTF_Z16:
            case GXTexFmt.kGXTF_RA8:
            case GXTexFmt.kGXTF_RG8:
            case GXTexFmt.kGXTF_GB8:
            case GXTexFmt.kGXTF_Z16L:
                return 16;
            case GXTexFmt.kGXTF_RGBA8:
            case GXTexFmt.kGXTF_Z24X8:
            case GXTexFmt.kGXTF_YUVA8:
                return 32;
            case GXTexFmt.kGXTF_CMPR:
                return 1;
        }
    }

    /// <summary>
    /// Bytes per pixel for whole-byte formats: 1, 2 or 4. The 4-bit formats, CMPR and unlisted
    /// values give 0, so a caller multiplying by this gets 0 for them.
    /// </summary>
    internal static ushort GetGXPixelSize(GXTexFmt gxTexFmt)
    {
        switch (gxTexFmt)
        {
            default:
                return 0;
            case GXTexFmt.kGXTF_I4:
            case GXTexFmt.kGXTF_CMPR:
            case GXTexFmt.kGXTF_R4:
            case GXTexFmt.kGXTF_Z4:
                return 0;
            case GXTexFmt.kGXTF_I8:
            case GXTexFmt.kGXTF_IA4:
            case GXTexFmt.kGXTF_Z8:
            case GXTexFmt.kGXTF_RA4:
            case GXTexFmt.kGXTF_A8:
            case GXTexFmt.kGXTF_R8:
            case GXTexFmt.kGXTF_G8:
            case GXTexFmt.kGXTF_B8:
            case GXTexFmt.kGXTF_Z8M:
            case GXTexFmt.kGXTF_Z8L:
                return 1;
            case GXTexFmt.kGXTF_IA8:
            case GXTexFmt.kGXTF_RGB565:
            case GXTexFmt.kGXTF_RGB5A3:
            case GXTexFmt.kGXTF_Z16:
            case GXTexFmt.kGXTF_RA8:
            case GXTexFmt.kGXTF_RG8:
            case GXTexFmt.kGXTF_GB8:
            case GXTexFmt.kGXTF_Z16L:
                return 2;
            case GXTexFmt.kGXTF_RGBA8:
            case GXTexFmt.kGXTF_Z24X8:
            case GXTexFmt.kGXTF_YUVA8:
                return 4;
        }
    }

    /// <summary>
    /// Tile width derived from the depth code: 8 texels for codes 1, 4 and 8, 4 for 16 and 32, and
    /// 0 otherwise. These widths match the column step of the per-depth swizzle loops.
    /// </summary>
    internal static ushort GetGXTileWidth(GXTexFmt gxTexFmt)
    {
        switch (GetGXBitsPerPixel(gxTexFmt))
        {
            default:
                return 0;
            case 1:
            case 4:
            case 8:
                return 8;
            case 16:
            case 32:
                return 4;
        }
    }

    /// <summary>
    /// Tile height from the depth code: 8 rows for codes 1 and 4, 4 rows for 8, 16 and 32, and 0
    /// otherwise. A 4-bit tile is therefore 8x8, an 8-bit tile 8x4, and a 16- or 32-bit tile 4x4.
    /// </summary>
    internal static ushort GetGXTileHeight(GXTexFmt gxTexFmt)
    {
        switch (GetGXBitsPerPixel(gxTexFmt))
        {
            default:
                return 0;
            case 1:
            case 4:
                return 8;
            case 8:
            case 16:
            case 32:
                return 4;
        }
    }

    /// <summary>
    /// Number of 16-bit planes per tile. It is 2 for 32-bit formats, whose tiles store the high
    /// halves of all texels before the low halves (see Swizzle32BitTexture), 1 for the other known
    /// depths, and 0 for unknown formats.
    /// </summary>
    internal static ushort GetGXNumTiles(GXTexFmt gxTexFmt)
    {
        switch (GetGXBitsPerPixel(gxTexFmt))
        {
            default:
                return 0;
            case 1:
            case 4:
            case 8:
            case 16:
                return 1;
            case 32:
                return 2;
        }
    }

    /// <summary>
    /// Rewrites uiSize 32-bit texels in place. Each value is replaced by what SwizzleColor returns
    /// for a pointer to it and the two EColorSwizzle values. A null buffer returns false. A size of
    /// 0 returns true without touching the buffer.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool SwizzleTextureColors(uint* pTexBuffer, uint uiSize, EColorSwizzle eSrc, EColorSwizzle eTgt)
    {
        if (pTexBuffer == null)
        {
            return false;
        }
        if (0u < uiSize)
        {
            uint* texel = pTexBuffer;
            uint remaining = uiSize;
            // The do-while runs its body before testing, so the uiSize > 0 check above is what
            // keeps a zero size from being decremented to 0xFFFFFFFF and looping over that many
            // texels.
            do
            {
                *texel = SwizzleColor(texel, eSrc, eTgt);
                texel++;
                remaining--;
            }
            while (remaining > 0u);
        }
        return true;
    }

    /// <summary>
    /// Swizzles the texture to match the graphic engines format.
    /// </summary>
    /// <param name="p_pDstTexBuffer">[out] The destination texture buffer.</param>
    /// <param name="p_pSrcTexBuffer">[in] The source texture buffer.</param>
    /// <param name="p_uiTextureWidth">[in] Width of the texture.</param>
    /// <param name="p_uiTextureHeight">[in] Height of the texture.</param>
    /// <param name="gxTexFmt">[in] The graphics texture format.</param>
    /// <returns>true if it succeeds etc.</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool SwizzleTexture(byte* p_pDstTexBuffer, byte* p_pSrcTexBuffer, ushort p_uiTextureWidth, ushort p_uiTextureHeight, GXTexFmt gxTexFmt)
    {
        // Chooses the routine from the depth code. The destination must hold whole tiles: for
        // 16-bit data that is ceil(w/4) x ceil(h/4) x 32 bytes, even when the size is not a
        // multiple of the tile.
        switch (GetGXBitsPerPixel(gxTexFmt))
        {
            default:
                return false;
            // Code 1 (CMPR) returns false here, as do unknown formats (code 0), so only 4-, 8-,
            // 16- and 32-bit data is tiled.
            case 1:
                return false;
            case 4:
                return Swizzle4BitTexture(p_pDstTexBuffer, p_pSrcTexBuffer, p_uiTextureWidth, p_uiTextureHeight);
            case 8:
                return Swizzle8BitTexture(p_pDstTexBuffer, p_pSrcTexBuffer, p_uiTextureWidth, p_uiTextureHeight);
            case 16:
                return Swizzle16BitTexture(p_pDstTexBuffer, p_pSrcTexBuffer, p_uiTextureWidth, p_uiTextureHeight);
            case 32:
                return Swizzle32BitTexture(p_pDstTexBuffer, p_pSrcTexBuffer, p_uiTextureWidth, p_uiTextureHeight);
        }
    }

    /// <summary>
    /// Deswizzles the texture from the graphic engines format to the standard bitmap format.
    /// </summary>
    /// <param name="p_pDstTexBuffer">[out] The destination texture buffer.</param>
    /// <param name="p_pSrcTexBuffer">[in] The source texture buffer.</param>
    /// <param name="p_uiTextureWidth">[in] Width of the texture.</param>
    /// <param name="p_uiTextureHeight">[in] Height of the texture.</param>
    /// <param name="gxTexFmt">[in] The graphics texture format.</param>
    /// <returns>true if it succeeds etc.</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool DeSwizzleTexture(byte* p_pDstTexBuffer, byte* p_pSrcTexBuffer, ushort p_uiTextureWidth, ushort p_uiTextureHeight, int gxTexFmt)
    {
        // The format arrives as an int and is cast to GXTexFmt. A value outside the enum falls to
        // the default branch of GetGXBitsPerPixel, which gives 0, and so returns false. Unlike
        // SwizzleTexture, code 1 is handled here by DeSwizzleCmprTexture.
        switch (GetGXBitsPerPixel((GXTexFmt)gxTexFmt))
        {
            default:
                return false;
            case 1:
                return DeSwizzleCmprTexture(p_pDstTexBuffer, p_pSrcTexBuffer, p_uiTextureWidth, p_uiTextureHeight);
            case 4:
                return DeSwizzle4BitTexture(p_pDstTexBuffer, p_pSrcTexBuffer, p_uiTextureWidth, p_uiTextureHeight);
            case 8:
                return DeSwizzle8BitTexture(p_pDstTexBuffer, p_pSrcTexBuffer, p_uiTextureWidth, p_uiTextureHeight);
            case 16:
                return DeSwizzle16BitTexture(p_pDstTexBuffer, p_pSrcTexBuffer, p_uiTextureWidth, p_uiTextureHeight);
            case 32:
                return DeSwizzle32BitTexture(p_pDstTexBuffer, p_pSrcTexBuffer, p_uiTextureWidth, p_uiTextureHeight);
        }
    }

    /// <summary>
    /// Reads a linear array of 32-bit texels with row stride width. It writes 4x4 tiles of 64 bytes
    /// each: first the 16 high halves (value &gt;&gt; 16) in tile row order, then the 16 low
    /// halves. Example: width 6 and height 4 give tiles at x = 0 and x = 4, so 128 destination
    /// bytes. The second tile's columns 6 and 7 stay unwritten.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool Swizzle32BitTexture(byte* p_pDstTexBuffer, byte* p_pSrcTexBuffer, ushort p_uiTextureWidth, ushort p_uiTextureHeight)
    {
        if (p_pDstTexBuffer == null)
        {
            return false;
        }
        if (p_pSrcTexBuffer == null)
        {
            return false;
        }
        ushort* dst = (ushort*)p_pDstTexBuffer;
        uint* src = (uint*)p_pSrcTexBuffer;
        uint dstIndex = 0u;
        for (ushort tileY = 0; tileY < p_uiTextureHeight; tileY = (ushort)(tileY + 4))
        {
            for (ushort tileX = 0; tileX < p_uiTextureWidth; tileX = (ushort)(tileX + 4))
            {
                for (ushort y = 0; y < 4; y++)
                {
                    for (ushort x = 0; x < 4; x++)
                    {
                        // Texels past the right or bottom edge are not read, but dstIndex still
                        // advances. Each tile therefore keeps its full 16-slot size, and the next
                        // tile's data stays at a fixed offset.
                        if (x + tileX < p_uiTextureWidth && y + tileY < p_uiTextureHeight)
                        {
                            dst[dstIndex] = (ushort)(src[p_uiTextureWidth * (y + tileY) + x + tileX] >> 16);
                        }
                        dstIndex++;
                    }
                }
                // The second pass walks the same 16 positions again for the low 16 bits. This is
                // why a 32-bit tile holds two 32-byte planes (see GetGXNumTiles).
                for (ushort y = 0; y < 4; y++)
                {
                    for (ushort x = 0; x < 4; x++)
                    {
                        if (x + tileX < p_uiTextureWidth && y + tileY < p_uiTextureHeight)
                        {
                            dst[dstIndex] = (ushort)src[p_uiTextureWidth * (y + tileY) + x + tileX];
                        }
                        dstIndex++;
                    }
                }
            }
        }
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool DeSwizzle32BitTexture(byte* p_pDstTexBuffer, byte* p_pSrcTexBuffer, ushort p_uiTextureWidth, ushort p_uiTextureHeight)
    {
        if (p_pDstTexBuffer == null)
        {
            return false;
        }
        if (p_pSrcTexBuffer == null)
        {
            return false;
        }
        // Inverse of Swizzle32BitTexture. It reads 16 high halves and then 16 low halves for each
        // 4x4 tile and rebuilds each 32-bit texel at row * width + column. Source slots that fall
        // outside the image are stepped over without being read.
        uint* dst = (uint*)p_pDstTexBuffer;
        ushort* src = (ushort*)p_pSrcTexBuffer;
        uint srcIndex = 0u;
        for (ushort tileY = 0; tileY < p_uiTextureHeight; tileY = (ushort)(tileY + 4))
        {
            for (ushort tileX = 0; tileX < p_uiTextureWidth; tileX = (ushort)(tileX + 4))
            {
                for (ushort y = 0; y < 4; y++)
                {
                    for (ushort x = 0; x < 4; x++)
                    {
                        if (x + tileX < p_uiTextureWidth && y + tileY < p_uiTextureHeight)
                        {
                            // The first pass assigns rather than ORs, which discards whatever the
                            // destination held. The second pass's |= relies on that, so swapping
                            // the passes or making this an OR would mix in stale bits.
                            dst[p_uiTextureWidth * (y + tileY) + x + tileX] = (uint)src[srcIndex] << 16;
                        }
                        srcIndex++;
                    }
                }
                for (ushort y = 0; y < 4; y++)
                {
                    for (ushort x = 0; x < 4; x++)
                    {
                        if (x + tileX < p_uiTextureWidth && y + tileY < p_uiTextureHeight)
                        {
                            dst[p_uiTextureWidth * (y + tileY) + x + tileX] |= src[srcIndex];
                        }
                        srcIndex++;
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Swizzles the specified 16 bit texture.
    /// </summary>
    /// <param name="p_pDstTexBuffer">Buffer for destination texture data.</param>
    /// <param name="p_pSrcTexBuffer">Buffer for source texture data.</param>
    /// <param name="p_uiTextureWidth">Width of the texture.</param>
    /// <param name="p_uiTextureHeight">Height of the texture.</param>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool Swizzle16BitTexture(byte* p_pDstTexBuffer, byte* p_pSrcTexBuffer, ushort p_uiTextureWidth, ushort p_uiTextureHeight)
    {
        if (p_pDstTexBuffer == null)
        {
            return false;
        }
        if (p_pSrcTexBuffer == null)
        {
            return false;
        }
        // Copies 16-bit texels into 4x4 tiles of 32 bytes, tile rows left to right and then
        // downwards, with row stride width in the source. Slots past the image edges keep their
        // place but are left unwritten.
        ushort* dst = (ushort*)p_pDstTexBuffer;
        ushort* src = (ushort*)p_pSrcTexBuffer;
        uint dstIndex = 0u;
        for (ushort tileY = 0; tileY < p_uiTextureHeight; tileY = (ushort)(tileY + 4))
        {
            for (ushort tileX = 0; tileX < p_uiTextureWidth; tileX = (ushort)(tileX + 4))
            {
                for (ushort y = 0; y < 4; y++)
                {
                    for (ushort x = 0; x < 4; x++)
                    {
                        if (x + tileX < p_uiTextureWidth && y + tileY < p_uiTextureHeight)
                        {
                            dst[dstIndex] = src[p_uiTextureWidth * (y + tileY) + x + tileX];
                        }
                        dstIndex++;
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// DeSwizzles the specified 16 bit graphics engine texture.
    /// </summary>
    /// <param name="p_pDstTexBuffer">Buffer for destination texture data.</param>
    /// <param name="p_pSrcTexBuffer">Buffer for source texture data.</param>
    /// <param name="p_uiTextureWidth">Width of the texture.</param>
    /// <param name="p_uiTextureHeight">Height of the texture.</param>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool DeSwizzle16BitTexture(byte* p_pDstTexBuffer, byte* p_pSrcTexBuffer, ushort p_uiTextureWidth, ushort p_uiTextureHeight)
    {
        if (p_pDstTexBuffer == null)
        {
            return false;
        }
        if (p_pSrcTexBuffer == null)
        {
            return false;
        }
        ushort* dst = (ushort*)p_pDstTexBuffer;
        ushort* src = (ushort*)p_pSrcTexBuffer;
        uint srcIndex = 0u;
        for (ushort tileY = 0; tileY < p_uiTextureHeight; tileY = (ushort)(tileY + 4))
        {
            for (ushort tileX = 0; tileX < p_uiTextureWidth; tileX = (ushort)(tileX + 4))
            {
                for (ushort y = 0; y < 4; y++)
                {
                    for (ushort x = 0; x < 4; x++)
                    {
                        if (x + tileX < p_uiTextureWidth && y + tileY < p_uiTextureHeight)
                        {
                            // The mirror of the swizzle copy: srcIndex walks the tiled stream in
                            // order, and only slots inside the image land at row * width + column.
                            dst[p_uiTextureWidth * (y + tileY) + x + tileX] = src[srcIndex];
                        }
                        srcIndex++;
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Swizzles the specified 8 bit graphics engine texture.
    /// </summary>
    /// <param name="p_pDstTexBuffer">Buffer for destination texture data.</param>
    /// <param name="p_pSrcTexBuffer">Buffer for source texture data.</param>
    /// <param name="p_uiTextureWidth">Width of the texture.</param>
    /// <param name="p_uiTextureHeight">Height of the texture.</param>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool Swizzle8BitTexture(byte* p_pDstTexBuffer, byte* p_pSrcTexBuffer, ushort p_uiTextureWidth, ushort p_uiTextureHeight)
    {
        if (p_pDstTexBuffer == null)
        {
            return false;
        }
        if (p_pSrcTexBuffer == null)
        {
            return false;
        }
        // 8-bit texels use 8-wide, 4-tall tiles, so each tile is 32 bytes just like a 16-bit tile.
        // Example: width 10 gives tiles at columns 0 and 8. In the second tile only columns 8 and
        // 9 are written, and dstIndex still moves on by 32.
        uint dstIndex = 0u;
        for (ushort tileY = 0; tileY < p_uiTextureHeight; tileY = (ushort)(tileY + 4))
        {
            for (ushort tileX = 0; tileX < p_uiTextureWidth; tileX = (ushort)(tileX + 8))
            {
                for (ushort y = 0; y < 4; y++)
                {
                    for (ushort x = 0; x < 8; x++)
                    {
                        if (x + tileX < p_uiTextureWidth && y + tileY < p_uiTextureHeight)
                        {
                            p_pDstTexBuffer[dstIndex] = p_pSrcTexBuffer[p_uiTextureWidth * (y + tileY) + x + tileX];
                        }
                        dstIndex++;
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// DeSwizzles the specified 8 bit graphics engine texture.
    /// </summary>
    /// <param name="p_pDstTexBuffer">Buffer for destination texture data.</param>
    /// <param name="p_pSrcTexBuffer">Buffer for source texture data.</param>
    /// <param name="p_uiTextureWidth">Width of the texture.</param>
    /// <param name="p_uiTextureHeight">Height of the texture.</param>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool DeSwizzle8BitTexture(byte* p_pDstTexBuffer, byte* p_pSrcTexBuffer, ushort p_uiTextureWidth, ushort p_uiTextureHeight)
    {
        if (p_pDstTexBuffer == null)
        {
            return false;
        }
        if (p_pSrcTexBuffer == null)
        {
            return false;
        }
        uint srcIndex = 0u;
        for (ushort tileY = 0; tileY < p_uiTextureHeight; tileY = (ushort)(tileY + 4))
        {
            for (ushort tileX = 0; tileX < p_uiTextureWidth; tileX = (ushort)(tileX + 8))
            {
                for (ushort y = 0; y < 4; y++)
                {
                    for (ushort x = 0; x < 8; x++)
                    {
                        if (x + tileX < p_uiTextureWidth && y + tileY < p_uiTextureHeight)
                        {
                            // Same 8x4 walk as Swizzle8BitTexture, but it reads the tiled stream
                            // in sequence and scatters each byte to row * width + column.
                            // Out-of-image slots are skipped in the source without being copied.
                            p_pDstTexBuffer[p_uiTextureWidth * (y + tileY) + x + tileX] = p_pSrcTexBuffer[srcIndex];
                        }
                        srcIndex++;
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Swizzles the specified 4 bit graphics engine texture.
    /// </summary>
    /// <param name="p_pDstTexBuffer">Buffer for destination texture data.</param>
    /// <param name="p_pSrcTexBuffer">Buffer for source texture data.</param>
    /// <param name="p_uiTextureWidth">Width of the texture.</param>
    /// <param name="p_uiTextureHeight">Height of the texture.</param>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool Swizzle4BitTexture(byte* p_pDstTexBuffer, byte* p_pSrcTexBuffer, ushort p_uiTextureWidth, ushort p_uiTextureHeight)
    {
        if (p_pDstTexBuffer == null)
        {
            return false;
        }
        if (p_pSrcTexBuffer == null)
        {
            return false;
        }
        // The source holds one 4-bit texel per byte with row stride width. Tiles are 8x8, so the
        // row loop steps by 8.
        uint dstIndex = 0u;
        for (ushort tileY = 0; tileY < p_uiTextureHeight; tileY = (ushort)(tileY + 8))
        {
            for (ushort tileX = 0; tileX < p_uiTextureWidth; tileX = (ushort)(tileX + 8))
            {
                for (ushort y = 0; y < 8; y++)
                {
                    // Two source texels (a byte each) make one byte, high nibble first, so a tile
                    // is 32 bytes; an odd width's last texel leaves the low nibble 0.
                    for (ushort x = 0; x < 8; x = (ushort)(x + 2))
                    {
                        if (x + tileX < p_uiTextureWidth && y + tileY < p_uiTextureHeight)
                        {
                            int srcIndex = p_uiTextureWidth * (y + tileY) + x + tileX;
                            int low = x + tileX + 1 < p_uiTextureWidth ? p_pSrcTexBuffer[srcIndex + 1] & 0xF : 0;
                            // The byte cast keeps only the source's low nibble after the shift by
                            // 4, leaving the low four bits zero, so the XOR acts as an OR.
                            // Example: texels 0x0A and 0x03 give 0xA0 ^ 0x03 = 0xA3.
                            p_pDstTexBuffer[dstIndex] = (byte)(low ^ (p_pSrcTexBuffer[srcIndex] << 4));
                        }
                        dstIndex++;
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// DeSwizzles the specified 4 bit graphics engine texture.
    /// </summary>
    /// <param name="p_pDstTexBuffer">Buffer for destination texture data.</param>
    /// <param name="p_pSrcTexBuffer">Buffer for source texture data.</param>
    /// <param name="p_uiTextureWidth">Width of the texture.</param>
    /// <param name="p_uiTextureHeight">Height of the texture.</param>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool DeSwizzle4BitTexture(byte* p_pDstTexBuffer, byte* p_pSrcTexBuffer, ushort p_uiTextureWidth, ushort p_uiTextureHeight)
    {
        if (p_pDstTexBuffer == null)
        {
            return false;
        }
        if (p_pSrcTexBuffer == null)
        {
            return false;
        }
        uint srcIndex = 0u;
        // Bytes per destination row, rounded up. Example: width 5 gives (5 + 1) / 2 = 3 bytes, so
        // texel column 4 of row 2 lands at byte 3 * 2 + 4 / 2 = 8.
        int dstRowBytes = (p_uiTextureWidth + 1) / 2;
        for (ushort tileY = 0; tileY < p_uiTextureHeight; tileY = (ushort)(tileY + 8))
        {
            for (ushort tileX = 0; tileX < p_uiTextureWidth; tileX = (ushort)(tileX + 8))
            {
                for (ushort y = 0; y < 8; y++)
                {
                    // A source byte holds two texels, so an 8x8 tile is 32 bytes and the
                    // destination stays packed at two texels a byte, high nibble first, each row
                    // starting on a byte of its own (an odd width leaves the last low nibble over).
                    for (ushort x = 0; x < 8; x = (ushort)(x + 2))
                    {
                        if (x + tileX < p_uiTextureWidth && y + tileY < p_uiTextureHeight)
                        {
                            // Each tiled byte already holds texel pair (x, x + 1) and is copied
                            // whole. Because x is always even, (x + tileX) / 2 gives that pair's
                            // byte in the row.
                            p_pDstTexBuffer[dstRowBytes * (y + tileY) + (x + tileX) / 2] = p_pSrcTexBuffer[srcIndex];
                        }
                        srcIndex++;
                    }
                }
            }
        }
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool SwizzleCmprTexture(byte* p_pDstTexBuffer, byte* p_pSrcTexBuffer, ushort p_uiTextureWidth, ushort p_uiTextureHeight)
    {
        if (p_pDstTexBuffer == null)
        {
            return false;
        }
        return false;
    }

    /// <summary>
    /// Returns the 16-bit value at w with its two bytes exchanged and leaves the memory unchanged.
    /// Example: 0x1234 gives 0x3412.
    /// </summary>
    internal unsafe static ushort SwapBytesU16(ushort* w)
    {
        ushort value = *w;
        return (ushort)(((byte)value << 8) | (value >> 8));
    }

    /// <summary>
    /// Reverses the order of the four 2-bit fields in the byte in place, so the field in bits 0–1
    /// moves to bits 6–7, and so on. Example: 0x1B (fields 00 01 10 11) becomes 0xE4 (11 10 01 00).
    /// </summary>
    internal unsafe static void S3TC1ReverseByte(byte* b)
    {
        byte value = *b;
        *b = (byte)((((value & 0x30) | (value >> 4)) >> 2) | (value << 6 & 0xC0) | (value << 2 & 0x30));
    }

    /// <summary>
    /// Expands the RGB565 texture from 2 bytes of information to an RGBA of 4 bytes.
    /// </summary>
    /// <param name="p_pDstTexBuffer">[out] Buffer for destination texture data.</param>
    /// <param name="p_pSrcTexBuffer">[in] Buffer for source texture data.</param>
    /// <param name="p_uiTextureWidth">[in] Width of the texture.</param>
    /// <param name="p_uiTextureHeight">[in] Height of the texture.</param>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool ExpandRGB565_RGBA8(byte* p_pDstTexBuffer, byte* p_pSrcTexBuffer, ushort p_uiTextureWidth, ushort p_uiTextureHeight)
    {
        if (p_pDstTexBuffer == null)
        {
            return false;
        }
        if (p_pSrcTexBuffer == null)
        {
            return false;
        }
        // Destination and source share the index y * width + x, so the output is a packed
        // row-major array of 4 bytes per pixel, read from 2 bytes per pixel. The destination needs
        // width * height * 4 bytes.
        uint* dst = (uint*)p_pDstTexBuffer;
        ushort* src = (ushort*)p_pSrcTexBuffer;
        for (ushort y = 0; y < p_uiTextureHeight; y++)
        {
            int rowStart = y * p_uiTextureWidth;
            for (ushort x = 0; x < p_uiTextureWidth; x++)
            {
                int index = rowStart + x;
                dst[index] = ExpandPixelRGB565_RGBA8(src[index]);
            }
        }
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool ExpandRGB5A3_RGBA8(byte* p_pDstTexBuffer, byte* p_pSrcTexBuffer, ushort p_uiTextureWidth, ushort p_uiTextureHeight)
    {
        if (p_pDstTexBuffer == null)
        {
            return false;
        }
        if (p_pSrcTexBuffer == null)
        {
            return false;
        }
        uint* dst = (uint*)p_pDstTexBuffer;
        ushort* src = (ushort*)p_pSrcTexBuffer;
        for (ushort y = 0; y < p_uiTextureHeight; y++)
        {
            int rowStart = y * p_uiTextureWidth;
            for (ushort x = 0; x < p_uiTextureWidth; x++)
            {
                int index = rowStart + x;
                dst[index] = ExpandPixelRGB5A3_RGBA8(src[index]);
            }
        }
        return true;
    }

    /// <summary>
    /// Expands the IA8 texture from 2 bytes of information to an RGBA of 4 bytes.
    /// </summary>
    /// <param name="p_pDstTexBuffer">[out] Buffer for destination texture data.</param>
    /// <param name="p_pSrcTexBuffer">[in] Buffer for source texture data.</param>
    /// <param name="p_uiTextureWidth">[in] Width of the texture.</param>
    /// <param name="p_uiTextureHeight">[in] Height of the texture.</param>
    /// <returns>true if it succeeds etc.</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool ExpandIA8_RGBA8(byte* p_pDstTexBuffer, byte* p_pSrcTexBuffer, ushort p_uiTextureWidth, ushort p_uiTextureHeight)
    {
        if (p_pDstTexBuffer == null)
        {
            return false;
        }
        if (p_pSrcTexBuffer == null)
        {
            return false;
        }
        uint* dst = (uint*)p_pDstTexBuffer;
        ushort* src = (ushort*)p_pSrcTexBuffer;
        for (ushort y = 0; y < p_uiTextureHeight; y++)
        {
            int rowStart = y * p_uiTextureWidth;
            for (ushort x = 0; x < p_uiTextureWidth; x++)
            {
                int index = rowStart + x;
                dst[index] = ExpandPixelIA8_RGBA8(src[index]);
            }
        }
        return true;
    }

    /// <summary>
    /// Expands the I8 texture from a single byte of information to an RGBA of 4 bytes.
    /// </summary>
    /// <param name="p_pDstTexBuffer">[out] Buffer for destination texture data.</param>
    /// <param name="p_pSrcTexBuffer">[in] Buffer for source texture data.</param>
    /// <param name="p_uiTextureWidth">[in] Width of the texture.</param>
    /// <param name="p_uiTextureHeight">[in] Height of the texture.</param>
    /// <returns>true if it succeeds etc.</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool ExpandI8_RGBA8(byte* p_pDstTexBuffer, byte* p_pSrcTexBuffer, ushort p_uiTextureWidth, ushort p_uiTextureHeight)
    {
        if (p_pDstTexBuffer == null)
        {
            return false;
        }
        if (p_pSrcTexBuffer == null)
        {
            return false;
        }
        // For the 8-bit and 4-bit expansions the source is read one byte per texel through the raw
        // byte pointer, so 4-bit input must already hold one texel per byte.
        uint* dst = (uint*)p_pDstTexBuffer;
        for (ushort y = 0; y < p_uiTextureHeight; y++)
        {
            int rowStart = y * p_uiTextureWidth;
            for (ushort x = 0; x < p_uiTextureWidth; x++)
            {
                int index = rowStart + x;
                dst[index] = ExpandPixelI8_RGBA8(p_pSrcTexBuffer[index]);
            }
        }
        return true;
    }

    /// <summary>
    /// Expands the IA4 texture from a single byte of information to an RGBA of 4 bytes.
    /// </summary>
    /// <param name="p_pDstTexBuffer">[out] Buffer for destination texture data.</param>
    /// <param name="p_pSrcTexBuffer">[in] Buffer for source texture data.</param>
    /// <param name="p_uiTextureWidth">[in] Width of the texture.</param>
    /// <param name="p_uiTextureHeight">[in] Height of the texture.</param>
    /// <returns>true if it succeeds etc.</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool ExpandIA4_RGBA8(byte* p_pDstTexBuffer, byte* p_pSrcTexBuffer, ushort p_uiTextureWidth, ushort p_uiTextureHeight)
    {
        if (p_pDstTexBuffer == null)
        {
            return false;
        }
        if (p_pSrcTexBuffer == null)
        {
            return false;
        }
        uint* dst = (uint*)p_pDstTexBuffer;
        for (ushort y = 0; y < p_uiTextureHeight; y++)
        {
            int rowStart = y * p_uiTextureWidth;
            for (ushort x = 0; x < p_uiTextureWidth; x++)
            {
                int index = rowStart + x;
                dst[index] = ExpandPixelIA4_RGBA8(p_pSrcTexBuffer[index]);
            }
        }
        return true;
    }

    /// <summary>
    /// Expands the I4 texture from a single byte of information to an RGBA of 4 bytes.
    /// </summary>
    /// <param name="p_pDstTexBuffer">[out] Buffer for destination texture data.</param>
    /// <param name="p_pSrcTexBuffer">[in] Buffer for source texture data.</param>
    /// <param name="p_uiTextureWidth">[in] Width of the texture.</param>
    /// <param name="p_uiTextureHeight">[in] Height of the texture.</param>
    /// <returns>true if it succeeds etc.</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool ExpandI4_RGBA8(byte* p_pDstTexBuffer, byte* p_pSrcTexBuffer, ushort p_uiTextureWidth, ushort p_uiTextureHeight)
    {
        if (p_pDstTexBuffer == null)
        {
            return false;
        }
        if (p_pSrcTexBuffer == null)
        {
            return false;
        }
        uint* dst = (uint*)p_pDstTexBuffer;
        for (ushort y = 0; y < p_uiTextureHeight; y++)
        {
            int rowStart = y * p_uiTextureWidth;
            for (ushort x = 0; x < p_uiTextureWidth; x++)
            {
                int index = rowStart + x;
                dst[index] = ExpandPixelI4_RGBA8(p_pSrcTexBuffer[index]);
            }
        }
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool ReduceRGBA8_CMPR(byte* p_pDstTexBuffer, byte* p_pSrcTexBuffer, ushort p_uiTextureWidth, ushort p_uiTextureHeight)
    {
        if (p_pDstTexBuffer == null)
        {
            return false;
        }
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool ExpandCMPR_RGBA8(byte* p_pDstTexBuffer, byte* p_pSrcTexBuffer, ushort p_uiTextureWidth, ushort p_uiTextureHeight)
    {
        if (p_pDstTexBuffer == null)
        {
            return false;
        }
        return false;
    }

    /// <summary>
    /// Reads a little-endian 16-bit 565 value (packed[0] is the low byte). It writes widened red,
    /// green, blue and 255 into colour[0..3] and returns the raw value in the range 0–65535.
    /// Example: bytes 0x1F, 0x00 give value 0x001F and colour 0, 0, 255, 255.
    /// </summary>
    internal unsafe static int DecodeRgb565Colour(byte* packed, byte* colour)
    {
        int value = *packed | packed[1] << 8;
        int red = (value >> 11) & 0x1F;
        int green = (value >> 5) & 0x3F;
        int blue = value & 0x1F;
        *colour = (byte)(red << 3 | red >> 2);
        colour[1] = (byte)(green << 2 | green >> 4);
        colour[2] = (byte)(blue << 3 | blue >> 2);
        colour[3] = byte.MaxValue;
        return value;
    }

    /// <summary>
    /// Reads the first 8 bytes of the block as 16 packed 4-bit alpha values, two per byte with the
    /// low nibble first. Each is widened by nibble repetition into byte 3 of a 4-byte RGBA pixel,
    /// so rgba must span 64 bytes and only alpha bytes are written.
    /// </summary>
    internal unsafe static void DecompressAlphaDxt3(byte* rgba, void* block)
    {
        byte* bytes = (byte*)block;
        for (int i = 0; i < 8; i++)
        {
            byte quant = bytes[i];
            byte lo = (byte)(quant & 0xFu);
            byte hi = (byte)(quant & 0xF0u);
            rgba[8 * i + 3] = (byte)(lo << 4 | lo);
            // hi still sits in the upper nibble, so OR-ing it with itself shifted down fills both
            // halves. Example: 0xA0 gives 0x0A | 0xA0 = 0xAA.
            rgba[8 * i + 7] = (byte)((hi >> 4) | hi);
        }
    }

    internal unsafe static void Decompress(byte* rgba, void* block, int flags)
    {
        void* v = block;
        // When bit 2 or bit 4 of flags is set, the first 8 bytes of the block are alpha data and
        // the colour data starts after them.
        if ((flags & 6) != 0)
        {
            v = (byte*)block + 8;
        }
        // Only bit 1 of flags reaches the colour decoder, as its bool argument.
        byte alpha = (byte)((byte)flags & 1u);
        Module1.DecompressColour(rgba, v, alpha != 0);
        // Bit 2 is tested first, so when both 2 and 4 are set, only DecompressAlphaDxt3 runs. The
        // alpha decoders get the start of the block, not the colour offset.
        if ((flags & 2) != 0)
        {
            Module1.DecompressAlphaDxt3(rgba, block);
        }
        else if ((flags & 4) != 0)
        {
            Module1.DecompressAlphaDxt5(rgba, block);
        }
    }

    internal unsafe static void ByteSwapBuffer(byte* pData, int Length)
    {
        if (0 < Length)
        {
            byte* ptr = pData + 1;
            // Number of byte pairs: ((Length - 1) >> 1) + 1. Example: Length 4 gives 2 pairs,
            // turning bytes AB CD into BA DC. A Length of 0 or less skips the loop.
            uint num = (uint)(((Length - 1) >> 1) + 1);
            do
            {
                byte b = ptr[-1];
                ptr[-1] = *ptr;
                *ptr = b;
                ptr += 2;
                num--;
            }
            while (0u < num);
        }
    }

    /// <summary>
    /// Unpacks the delta compression stream, alternating runs of skipped and copied pixels, back into flat memory.
    /// </summary>
    internal unsafe static void UnpackDelta(byte* dst, byte* src, int imageSize, int srcSize)
    {
        // dstIndex counts destination bytes, while run lengths count 4-byte pixels. copyRun flips
        // after every run, so the first count read is always a skip.
        int srcIndex = 0;
        int dstIndex = 0;
        bool copyRun = false;
        if (0 < imageSize)
        {
            while (srcIndex <= srcSize - 4)
            {
                byte count0 = src[srcIndex++];
                byte count1 = src[srcIndex++];
                byte count2 = src[srcIndex++];
                byte count3 = src[srcIndex++];
                // The count is big-endian. A top byte of 0x80 or more wraps the int negative,
                // which is why the skip test below also rejects count < 0.
                int count = ((count0 * 256 + count1) * 256 + count2) * 256 + count3;
                if (!copyRun)
                {
                    // A skip longer than the pixels left in the image ends decoding instead of
                    // moving dstIndex past imageSize. Example: imageSize 16 with dstIndex 8 allows
                    // a skip of at most 2.
                    if (count < 0 || count > (imageSize - dstIndex) / 4)
                    {
                        break;
                    }
                    // Skipped pixels are not written, so the destination keeps whatever the caller
                    // put there. This lets the stream patch changes over an earlier image.
                    dstIndex = count * 4 + dstIndex;
                    copyRun = true;
                }
                else
                {
                    while (count != 0)
                    {
                        // Each copied pixel needs 4 source bytes and 4 bytes of room. If either
                        // runs out in the middle of a run, the method returns at once and the
                        // pixels already copied stay written.
                        if (srcIndex > srcSize - 4 || dstIndex > imageSize - 4)
                        {
                            return;
                        }
                        count--;
                        byte p0 = src[srcIndex++];
                        byte p1 = src[srcIndex++];
                        byte p2 = src[srcIndex++];
                        byte p3 = src[srcIndex++];
                        // Each pixel's four bytes are written in reverse order. Example: skip 2,
                        // then copy 1 with bytes 11 22 33 44 into a 16-byte image, puts 44 33 22
                        // 11 at dst[8..11].
                        dst[dstIndex++] = p3;
                        dst[dstIndex++] = p2;
                        dst[dstIndex++] = p1;
                        dst[dstIndex++] = p0;
                    }
                    copyRun = false;
                }
                // Once the image is full, any remaining source bytes are ignored.
                if (dstIndex >= imageSize)
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Unpacks the delta compression stream with 3-byte run lengths and 3-byte pixels into 4-byte pixels.
    /// </summary>
    internal unsafe static void UnpackDeltaZ(byte* dst, byte* src, int imageSize, int srcSize)
    {
        int srcIndex = 0;
        int dstIndex = 0;
        bool copyRun = false;
        if (0 < imageSize)
        {
            while (srcIndex <= srcSize - 3)
            {
                byte count0 = src[srcIndex++];
                byte count1 = src[srcIndex++];
                byte count2 = src[srcIndex++];
                // Counts here are 3 bytes and little-endian, so the largest is 0xFFFFFF, which
                // fits in an int. That is why no negative check is needed.
                int count = (count2 * 256 + count1) * 256 + count0;
                if (!copyRun)
                {
                    if (count > (imageSize - dstIndex) / 4)
                    {
                        break;
                    }
                    dstIndex = count * 4 + dstIndex;
                    copyRun = true;
                }
                else
                {
                    while (count != 0)
                    {
                        // A pixel needs only 3 bytes of destination room, because the fourth byte
                        // of each 4-byte slot is never written.
                        if (srcIndex > srcSize - 3 || dstIndex > imageSize - 3)
                        {
                            return;
                        }
                        count--;
                        byte p0 = src[srcIndex++];
                        byte p1 = src[srcIndex++];
                        byte p2 = src[srcIndex++];
                        // The three source bytes keep their order in bytes 0–2 of the slot.
                        // dstIndex then moves 2 more so the next pixel starts 4 bytes on, and byte
                        // 3 is left as the caller had it.
                        dst[dstIndex++] = p0;
                        dst[dstIndex++] = p1;
                        dst[dstIndex] = p2;
                        dstIndex += 2;
                    }
                    copyRun = false;
                }
                if (dstIndex >= imageSize)
                {
                    break;
                }
            }
        }
    }
}
