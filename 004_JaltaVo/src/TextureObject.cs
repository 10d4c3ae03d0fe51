using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using EDLClassLib;
using Swizzler;

namespace JaltaVo
{
    /// <summary>
    /// One captured texture in the texture list: its command, and the pictures of its mip levels
    /// decoded by Window1 into files beside the capture.
    /// </summary>
    public class TextureObject
    {
        private GfxCmdTexture cmd;
        private int curMipLevel;

        public TextureObject(ref GfxCmdTexture cmd)
        {
            this.cmd = cmd;
            this.curMipLevel = 0;
        }

        public GfxCmdTexture Cmd
        {
            get { return cmd; }
        }

        public string LVName
        {
            get
            {
                return String.Format("{0} {1} {2}x{3}", System.IO.Path.GetFileNameWithoutExtension(cmd.FileName),
                    Enum.GetName(typeof(GXTexFmt), cmd.Format), cmd.Width, cmd.Height);
            }
        }

        public int LVNumMips
        {
            get { return cmd.NumMips; }
        }

        /// <summary>
        /// The mip level the pictures show.
        /// </summary>
        public int CurMipLevel
        {
            get { return curMipLevel; }
            set { curMipLevel = value; }
        }

        /// <summary>
        /// The colour picture of the current mip level (the same object on every read).
        /// </summary>
        public BitmapSource LVFullBitmapRGB
        {
            get { return Window1.BitmapCollection.FindByFileName(MyImageFile.MakeBitmapFileName(MipFileName(), false)).Bitmap; }
        }

        /// <summary>
        /// The alpha of the current mip level, as a grey picture.
        /// </summary>
        public BitmapSource LVFullBitmapA
        {
            get { return Window1.BitmapCollection.FindByFileName(MyImageFile.MakeAlphaBitmapFileName(MipFileName(), false)).Bitmap; }
        }

        private string MipFileName()
        {
            return MyImageFile.MakeTextureBitmapFileName(cmd.FileName, curMipLevel);
        }

        /// <summary>
        /// Bits per texel of a GX format (CMPR counts its 4).
        /// </summary>
        private static int BitsPerTexel(GXTexFmt fmt)
        {
            switch (fmt)
            {
                case GXTexFmt.GX_TF_I4:
                case GXTexFmt.GX_TF_CMPR:
                case GXTexFmt.GX_CTF_R4:
                case GXTexFmt.GX_CTF_Z4:
                    return 4;
                case GXTexFmt.GX_TF_IA8:
                case GXTexFmt.GX_TF_RGB565:
                case GXTexFmt.GX_TF_RGB5A3:
                case GXTexFmt.GX_TF_Z16:
                case GXTexFmt.GX_CTF_RA8:
                case GXTexFmt.GX_CTF_RG8:
                case GXTexFmt.GX_CTF_GB8:
                case GXTexFmt.GX_CTF_Z16L:
                    return 16;
                case GXTexFmt.GX_TF_RGBA8:
                case GXTexFmt.GX_TF_Z24X8:
                case GXTexFmt.GX_CTF_YUVA8:
                    return 32;
                default:
                    return 8;
            }
        }

        /// <summary>
        /// The bytes of one level of a GX texture, padded to whole tiles: 8x8 texels at 4 bits,
        /// 8x4 at 8 bits, 4x4 at 16 and 32 bits. Example: 64x64 at 4 bits is 2048.
        /// </summary>
        public static int GXTextureSize(GXTexFmt fmt, int width, int height)
        {
            int bits = BitsPerTexel(fmt);
            int tileW = bits <= 8 ? 8 : 4;
            int tileH = bits == 4 ? 8 : 4;
            int w = (width + tileW - 1) / tileW * tileW;
            int h = (height + tileH - 1) / tileH * tileH;
            return w * h * bits / 8;
        }

        /// <summary>
        /// Turns de-swizzled texels into the pixel format GxTextureFormatToWPFPixelFormat gives, or
        /// null when they already are in it.
        /// </summary>
        public static byte[] GXTextureConvert(byte[] data, GXTexFmt fmt, int width, int height)
        {
            int count = width * height;
            byte[] bgra = new byte[count * 4];
            for (int i = 0; i < count; i++)
            {
                int a, r, g, b;
                switch (fmt)
                {
                    case GXTexFmt.GX_TF_IA4:
                        // High nibble intensity, low nibble alpha; a nibble n widens to n*17.
                        r = g = b = (data[i] >> 4) * 17;
                        a = (data[i] & 0xF) * 17;
                        break;
                    case GXTexFmt.GX_TF_IA8:
                        // Host-order 16 bits: high byte intensity, low byte alpha.
                        r = g = b = data[2 * i + 1];
                        a = data[2 * i];
                        break;
                    case GXTexFmt.GX_TF_RGB5A3:
                        {
                            int v = data[2 * i] | (data[2 * i + 1] << 8);
                            if ((v & 0x8000) != 0)
                            {
                                a = 255;
                                r = ((v >> 10) & 0x1F) * 255 / 31;
                                g = ((v >> 5) & 0x1F) * 255 / 31;
                                b = (v & 0x1F) * 255 / 31;
                            }
                            else
                            {
                                a = ((v >> 12) & 7) * 255 / 7;
                                r = ((v >> 8) & 0xF) * 17;
                                g = ((v >> 4) & 0xF) * 17;
                                b = (v & 0xF) * 17;
                            }
                        }
                        break;
                    case GXTexFmt.GX_TF_CMPR:
                        // Decompressed as R, G, B, A bytes.
                        r = data[4 * i];
                        g = data[4 * i + 1];
                        b = data[4 * i + 2];
                        a = data[4 * i + 3];
                        break;
                    default:
                        return null;
                }
                bgra[4 * i] = (byte)b;
                bgra[4 * i + 1] = (byte)g;
                bgra[4 * i + 2] = (byte)r;
                bgra[4 * i + 3] = (byte)a;
            }
            return bgra;
        }

        /// <summary>
        /// The WPF pixel format of a decoded (and converted) GX texture.
        /// </summary>
        public static PixelFormat GxTextureFormatToWPFPixelFormat(GXTexFmt fmt)
        {
            switch (fmt)
            {
                case GXTexFmt.GX_TF_IA4:
                case GXTexFmt.GX_TF_IA8:
                case GXTexFmt.GX_TF_RGB5A3:
                case GXTexFmt.GX_TF_CMPR:
                case GXTexFmt.GX_TF_RGBA8:
                    return PixelFormats.Bgra32;
                case GXTexFmt.GX_TF_RGB565:
                    return PixelFormats.Bgr565;
            }
            switch (BitsPerTexel(fmt))
            {
                case 4:
                    return PixelFormats.Gray4;
                case 8:
                    return PixelFormats.Gray8;
                case 16:
                    return PixelFormats.Gray16;
                default:
                    return PixelFormats.Bgr32;
            }
        }
    }
}
