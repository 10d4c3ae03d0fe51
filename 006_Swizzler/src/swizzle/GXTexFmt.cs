namespace swizzle
{
    /// <summary>
    /// The texture formats of the swizzle module under their kGXTF_ names. Values are the GX
    /// hardware codes that Swizzler.GXTexFmt gives the same formats, since DeSwizzleTexture casts
    /// the caller's code back to this type.
    /// </summary>
    public enum GXTexFmt
    {
        kGXTF_I4 = 0,
        kGXTF_I8 = 1,
        kGXTF_IA4 = 2,
        kGXTF_IA8 = 3,
        kGXTF_RGB565 = 4,
        kGXTF_RGB5A3 = 5,
        kGXTF_RGBA8 = 6,
        kGXTF_CMPR = 14,
        kGXTF_Z8 = 0x11,
        kGXTF_Z16 = 0x13,
        kGXTF_Z24X8 = 0x16,
        kGXTF_R4 = 0x20,
        kGXTF_RA4 = 0x22,
        kGXTF_RA8 = 0x23,
        kGXTF_YUVA8 = 0x26,
        kGXTF_A8 = 0x27,
        kGXTF_R8 = 0x28,
        kGXTF_G8 = 0x29,
        kGXTF_B8 = 0x2A,
        kGXTF_RG8 = 0x2B,
        kGXTF_GB8 = 0x2C,
        kGXTF_Z4 = 0x30,
        kGXTF_Z8M = 0x39,
        kGXTF_Z8L = 0x3A,
        kGXTF_Z16L = 0x3C
    }

    /// <summary>
    /// Channel orders of a 32-bit texel, named from the most significant byte down.
    /// </summary>
    public enum EColorSwizzle
    {
        kCS_ARGB,
        kCS_ABGR,
        kCS_RGBA,
        kCS_BGRA
    }
}
