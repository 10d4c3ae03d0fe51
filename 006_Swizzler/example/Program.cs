using System;
using System.IO;
using Swizzler;

namespace DecodeTexture
{
    /// <summary>
    /// Decodes one texture level of a capture's .dat file the way 004_JaltaVo does:
    /// DecodeTexture.exe in.dat FORMAT WIDTH HEIGHT out.raw (FORMAT as in Swizzler.GXTexFmt, e.g. GX_TF_CMPR).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            const string usage = "usage: DecodeTexture in.dat FORMAT WIDTH HEIGHT out.raw";
            if (args.Length != 5)
            {
                Console.Error.WriteLine(usage);
                return 2;
            }
            byte[] data = File.ReadAllBytes(args[0]);
            GXTexFmt format = (GXTexFmt)Enum.Parse(typeof(GXTexFmt), args[1]);
            int width = int.Parse(args[2]);
            int height = int.Parse(args[3]);
            // The decoders read whole tiles: 8x8 texels at 4 bits (CMPR, marked as 1 bit, too), 8x4
            // at 8 bits, 4x4 at 16 and 32 bits.
            int bits = Math.Max(4, (int)Module1.GetGXBitsPerPixel((swizzle.GXTexFmt)(int)format));
            int tileW = bits <= 8 ? 8 : 4;
            int tileH = bits == 4 ? 8 : 4;
            long needed = (long)((width + tileW - 1) / tileW * tileW) * ((height + tileH - 1) / tileH * tileH) * bits / 8;
            if (data.Length < needed)
            {
                Console.Error.WriteLine(args[0] + " holds " + data.Length + " bytes, " + format + " " + width + "x" + height + " needs " + needed);
                Console.Error.WriteLine(usage);
                return 2;
            }
            if (format != GXTexFmt.GX_TF_I4 && format != GXTexFmt.GX_TF_CMPR)
            {
                TextureSwizzler.ByteSwapBuffer_Mg(data);
            }
            byte[] decoded = new byte[data.Length];
            if (!TextureSwizzler.DeSwizzleTexture_Mg(decoded, data, width, height, format))
            {
                Console.Error.WriteLine("unsupported format " + format);
                return 1;
            }
            if (format == GXTexFmt.GX_TF_CMPR)
            {
                byte[] rgba = new byte[width * height * 4];
                TextureSwizzler.DecompressImage_Mg(rgba, decoded, width, height, 1);
                decoded = rgba;
            }
            File.WriteAllBytes(args[4], decoded);
            Console.WriteLine("wrote " + decoded.Length + " bytes to " + args[4]);
            return 0;
        }
    }
}
