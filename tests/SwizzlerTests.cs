using Swizzler;
using Xunit;

namespace Tests
{
    public class SwizzlerTests
    {
        [Fact]
        public void DeSwizzle4BitReadsPackedTilesOfThirtyTwoBytes()
        {
            // 16x8 at 4 bits: two 8x8 tiles of 32 bytes; byte k of tile t is 32*t + k.
            byte[] src = new byte[64];
            for (int i = 0; i < src.Length; i++) src[i] = (byte)i;
            byte[] dst = new byte[64];
            TextureSwizzler.DeSwizzleTexture_Mg(dst, src, 16, 8, GXTexFmt.GX_TF_I4);
            // Row y of the picture is row y of tile 0 (4 bytes) then row y of tile 1.
            Assert.Equal(new byte[] { 0, 1, 2, 3, 32, 33, 34, 35 }, Slice(dst, 0, 8));
            Assert.Equal(new byte[] { 28, 29, 30, 31, 60, 61, 62, 63 }, Slice(dst, 56, 8));

            // 1x8: each row is a byte of its own, holding the row's one texel in its high nibble.
            for (int y = 0; y < 8; y++) src[4 * y] = (byte)(0x10 * (y + 1));
            dst = new byte[32];
            TextureSwizzler.DeSwizzleTexture_Mg(dst, src, 1, 8, GXTexFmt.GX_TF_I4);
            Assert.Equal(new byte[] { 0x10, 0x20, 0x30, 0x40, 0x50, 0x60, 0x70, 0x80 }, Slice(dst, 0, 8));
        }

        [Fact]
        public unsafe void Swizzle4BitPacksTwoTexelsAByteIntoTilesTheDeswizzlerReads()
        {
            // 16x8, a texel a byte: the swizzled texture is two 32-byte tiles, and deswizzling it
            // gives the picture packed at two texels a byte.
            byte[] src = new byte[128];
            byte[] packed = new byte[64];
            for (int i = 0; i < src.Length; i++) src[i] = (byte)((i + i / 16) & 0xF);
            for (int i = 0; i < packed.Length; i++) packed[i] = (byte)(src[2 * i] << 4 | src[2 * i + 1]);
            byte[] swizzled = new byte[128];
            fixed (byte* pDst = swizzled, pSrc = src)
            {
                Assert.True(Module1.SwizzleTexture(pDst, pSrc, 16, 8, swizzle.GXTexFmt.kGXTF_I4));
            }
            Assert.Equal(new byte[64], Slice(swizzled, 64, 64));
            byte[] dst = new byte[64];
            TextureSwizzler.DeSwizzleTexture_Mg(dst, swizzled, 16, 8, GXTexFmt.GX_TF_I4);
            Assert.Equal(packed, dst);
        }

        [Fact]
        public void DeSwizzle8BitUntilesEightByFourTiles()
        {
            byte[] src = new byte[64];
            for (int i = 0; i < src.Length; i++) src[i] = (byte)i;
            byte[] dst = new byte[64];
            TextureSwizzler.DeSwizzleTexture_Mg(dst, src, 16, 4, GXTexFmt.GX_TF_I8);
            Assert.Equal(new byte[] { 0, 1, 2, 3, 4, 5, 6, 7, 32, 33, 34, 35, 36, 37, 38, 39 }, Slice(dst, 0, 16));
            Assert.Equal(new byte[] { 8, 9, 10, 11, 12, 13, 14, 15, 40 }, Slice(dst, 16, 9));
        }

        [Fact]
        public void DeSwizzle16BitUntilesFourByFourTiles()
        {
            // 8x4 at 16 bits: two tiles of 16 texels; texel k of tile t holds the value 16*t + k.
            byte[] src = new byte[64];
            for (int i = 0; i < 32; i++) { src[2 * i] = (byte)i; src[2 * i + 1] = 0x80; }
            byte[] dst = new byte[64];
            TextureSwizzler.DeSwizzleTexture_Mg(dst, src, 8, 4, GXTexFmt.GX_TF_RGB565);
            // Row 1: texels 4..7 of tile 0, then 4..7 of tile 1.
            Assert.Equal(new byte[] { 4, 0x80, 5, 0x80, 6, 0x80, 7, 0x80, 20, 0x80, 21, 0x80, 22, 0x80, 23, 0x80 }, Slice(dst, 16, 16));
        }

        [Fact]
        public void DeSwizzle32BitJoinsTheTwoPlanesOfATile()
        {
            // One 4x4 tile: 16 high halves (0xAARR), then 16 low halves (0xGGBB).
            byte[] src = new byte[64];
            for (int i = 0; i < 16; i++)
            {
                System.BitConverter.GetBytes((ushort)(0xFF00 + i)).CopyTo(src, 2 * i);
                System.BitConverter.GetBytes((ushort)(0x1000 * i + 0x22)).CopyTo(src, 32 + 2 * i);
            }
            byte[] dst = new byte[64];
            TextureSwizzler.DeSwizzleTexture_Mg(dst, src, 4, 4, GXTexFmt.GX_TF_RGBA8);
            Assert.Equal(0xFF055022u, System.BitConverter.ToUInt32(dst, 20));
            Assert.Equal(0xFF0FF022u, System.BitConverter.ToUInt32(dst, 60));
        }

        [Fact]
        public void CmprIsUntiledAndDecodedAsDxt1()
        {
            // An 8x8 CMPR texture is one tile of four big-endian DXT1 blocks. Block b has colour0
            // red (0xF800), colour1 blue (0x001F); block 0 uses index 0 everywhere, block 1 index
            // 1, block 2 index 2 (2/3 red + 1/3 blue) and block 3 index 3 but with the colours
            // swapped, so it is in three-colour mode and index 3 is transparent black.
            byte[] src = new byte[32];
            byte[] indices = { 0x00, 0x55, 0xAA, 0xFF };
            for (int b = 0; b < 4; b++)
            {
                byte[] c0 = b == 3 ? new byte[] { 0x00, 0x1F } : new byte[] { 0xF8, 0x00 };
                byte[] c1 = b == 3 ? new byte[] { 0xF8, 0x00 } : new byte[] { 0x00, 0x1F };
                c0.CopyTo(src, 8 * b);
                c1.CopyTo(src, 8 * b + 2);
                for (int i = 4; i < 8; i++) src[8 * b + i] = indices[b];
            }
            // The first texel row of block 1 uses index 0 and the rest 1: GX keeps the first texel
            // in the top bits of each byte.
            src[8 + 4] = 0x15;
            byte[] blocks = new byte[32];
            TextureSwizzler.DeSwizzleTexture_Mg(blocks, src, 8, 8, GXTexFmt.GX_TF_CMPR);
            byte[] rgba = new byte[blocks.Length * 8];
            TextureSwizzler.DecompressImage_Mg(rgba, blocks, 8, 8, 1);

            Assert.Equal(new byte[] { 255, 0, 0, 255 }, Texel(rgba, 0, 0));
            Assert.Equal(new byte[] { 255, 0, 0, 255 }, Texel(rgba, 4, 0));
            Assert.Equal(new byte[] { 0, 0, 255, 255 }, Texel(rgba, 5, 0));
            Assert.Equal(new byte[] { 0, 0, 255, 255 }, Texel(rgba, 7, 3));
            Assert.Equal(new byte[] { 170, 0, 85, 255 }, Texel(rgba, 1, 5));
            Assert.Equal(new byte[] { 0, 0, 0, 0 }, Texel(rgba, 6, 6));
        }

        [Fact]
        public void ByteSwapSwapsEachPair()
        {
            byte[] data = { 1, 2, 3, 4, 5, 6 };
            TextureSwizzler.ByteSwapBuffer_Mg(data);
            Assert.Equal(new byte[] { 2, 1, 4, 3, 6, 5 }, data);
        }

        [Fact]
        public void UnpackDeltaSkipsThenCopiesReversedPixels()
        {
            byte[] dst = { 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9 };
            // skip 1 pixel, copy 1 pixel, skip 0, copy 1 pixel
            byte[] src = { 0, 0, 0, 1, 0, 0, 0, 1, 0x11, 0x22, 0x33, 0x44, 0, 0, 0, 0, 0, 0, 0, 1, 1, 2, 3, 4 };
            TextureSwizzler.UnpackDelta_Mg(dst, src, dst.Length);
            Assert.Equal(new byte[] { 9, 9, 9, 9, 0x44, 0x33, 0x22, 0x11, 4, 3, 2, 1 }, dst);
        }

        [Fact]
        public void UnpackDeltaZCopiesThreeBytePixelsAndStopsAtAShortSource()
        {
            byte[] dst = { 7, 7, 7, 7, 7, 7, 7, 7, 7, 7, 7, 7 };
            // skip 2 pixels (little-endian count), copy 2 pixels but only one is in the stream
            byte[] src = { 2, 0, 0, 2, 0, 0, 0xA, 0xB, 0xC };
            TextureSwizzler.UnpackDeltaZ_Mg(dst, src, dst.Length);
            Assert.Equal(new byte[] { 7, 7, 7, 7, 7, 7, 7, 7, 0xA, 0xB, 0xC, 7 }, dst);
        }

        private static byte[] Texel(byte[] rgba, int x, int y)
        {
            return Slice(rgba, (y * 8 + x) * 4, 4);
        }

        private static byte[] Slice(byte[] data, int start, int count)
        {
            byte[] result = new byte[count];
            System.Array.Copy(data, start, result, 0, count);
            return result;
        }
    }
}
