/*
 * Names the GX texture format codes as integers; the texture swizzler casts a chosen value to int
 * and passes that number on to the native de-swizzle call.
 */
namespace Swizzler
{
    public enum GXTexFmt
    {
        /// <summary>
        /// Shares 0x27 with GX_CTF_A8, so both names compare equal, and turning 0x27 back into text
        /// gives only one of them.
        /// </summary>
        GX_TF_A8 = 0x27, // 39
        GX_CTF_Z16L = 0x3C, // 60
        GX_CTF_Z8L = 0x3A, // 58
        GX_CTF_Z8M = 0x39, // 57
        GX_CTF_Z4 = 0x30, // 48
        GX_TF_Z24X8 = 0x16, // 22
        GX_TF_Z16 = 0x13, // 19
        GX_TF_Z8 = 0x11, // 17
        GX_CTF_GB8 = 0x2C, // 44
        GX_CTF_RG8 = 0x2B, // 43
        GX_CTF_B8 = 0x2A, // 42
        GX_CTF_G8 = 0x29, // 41
        GX_CTF_R8 = 0x28, // 40
        GX_CTF_A8 = 0x27, // 39
        GX_CTF_YUVA8 = 0x26, // 38
        GX_CTF_RA8 = 0x23, // 35
        GX_CTF_RA4 = 0x22, // 34
        GX_CTF_R4 = 0x20, // 32
        GX_TF_CMPR = 14, // 0xE
        GX_TF_RGBA8 = 6,
        GX_TF_RGB5A3 = 5,
        GX_TF_RGB565 = 4,
        GX_TF_IA8 = 3,
        GX_TF_IA4 = 2,
        GX_TF_I8 = 1,
        GX_TF_I4 = 0
    }
}
