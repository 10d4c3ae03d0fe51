using System;

namespace JaltaVo
{
    /// <summary> 
    /// Indirect Texture enums
    /// </summary>
    #region Indirect Texture

    public enum GXIndTexMtxID
    {
        GX_ITM_OFF  = 0x00,
        GX_ITM_0    = 0x01,
        GX_ITM_1    = 0x02,
        GX_ITM_2    = 0x03,
        /// <summary>
        /// Values are bit-packed: the low two bits pick matrix 0 to 2, and 0x04 or 0x08 marks the S
        /// or T kind, so GX_ITM_T1 is 0x08 | 2.
        /// </summary>
        GX_ITM_S0   = 0x05,
        GX_ITM_S1   = 0x06,
        GX_ITM_S2   = 0x07,
        GX_ITM_T0   = 0x09,
        GX_ITM_T1   = 0x0A,
        GX_ITM_T2   = 0x0B
    }

    public enum GXIndTexScale
    {
        /// <summary>
        /// Ordinal n stands for 2^n, so GX_ITS_16 is 4; GX_MAX_ITSCALE is a count, not a scale.
        /// </summary>
        GX_ITS_1,
        GX_ITS_2,
        GX_ITS_4,
        GX_ITS_8,
        GX_ITS_16,
        GX_ITS_32,
        GX_ITS_64,
        GX_ITS_128,
        GX_ITS_256,
        GX_MAX_ITSCALE
    }

    public enum GXIndTexStageID
    {
        GX_INDTEXSTAGE0,
        GX_INDTEXSTAGE1,
        GX_INDTEXSTAGE2,
        GX_INDTEXSTAGE3,
        GX_MAX_INDTEXSTAGE
    }

    public enum GXIndTexWrap
    {
        /// <summary>
        /// Ordinals go from OFF through falling sizes down to 0, so a larger ordinal is not a
        /// larger wrap.
        /// </summary>
        GX_ITW_OFF,
        GX_ITW_256,
        GX_ITW_128,
        GX_ITW_64,
        GX_ITW_32,
        GX_ITW_16,
        GX_ITW_0,
        GX_MAX_ITWRAP
    }

    #endregion

    /// <summary> 
    /// Light enums
    /// </summary>
    #region Lights

    public enum GXLightID
    {
        /// <summary>
        /// One bit per light, so lights combine into a mask with |: GX_LIGHT0 | GX_LIGHT2 is 0x05.
        /// GX_LIGHT_NULL is the empty mask, and GX_MAX_LIGHT is the bit after GX_LIGHT7, not a
        /// light.
        /// </summary>
        GX_LIGHT0   = 0x01,
        GX_LIGHT1   = 0x02,
        GX_LIGHT2   = 0x04,
        GX_LIGHT3   = 0x08,
        GX_LIGHT4   = 0x10,
        GX_LIGHT5   = 0x20,
        GX_LIGHT6   = 0x40,
        GX_LIGHT7   = 0x80,
        GX_MAX_LIGHT = 0x100,
        GX_LIGHT_NULL = 0x00
    }

    #endregion

    /// <summary> 
    /// Logic op enums
    /// </summary>
    #region Logic op

    public enum GXLogicOp
    {
        GX_LO_CLEAR     = 0x00,     // dst = 0
        GX_LO_AND       = 0x01,     // dst = s & d
        GX_LO_REVAND    = 0x02,     // dst = s & ~d
        GX_LO_COPY      = 0x03,     // dst = s
        GX_LO_INVAND    = 0x04,     // dst = ~s & d
        GX_LO_NOOP      = 0x05,     // dst = d
        GX_LO_XOR       = 0x06,     // dst = s ^ d
        GX_LO_OR        = 0x07,     // dst = s | d
        GX_LO_NOR       = 0x08,     // dst = ~(s | d)
        GX_LO_EQUIV     = 0x09,     // dst = ~(s ^ d)
        GX_LO_INV       = 0x0a,     // dst = ~d
        GX_LO_REVOR     = 0x0b,     // dst = s | ~d
        GX_LO_INVCOPY   = 0x0c,     // dst = ~s
        GX_LO_INVOR     = 0x0d,     // dst = ~s | d
        GX_LO_NAND      = 0x0e,     // dst = ~(s & d)
        GX_LO_SET       = 0x0f      // dst = 1
    }
    #endregion

    /// <summary> 
    /// Pixel format enums
    /// </summary>
    #region Pixel formats
    public enum GXPixelFmt
    {   
        GX_PF_RGB8_Z24,
        GX_PF_RGBA6_Z24,
        GX_PF_RGB565_Z16,  
        GX_PF_Z24,     
        GX_PF_Y8,          
        GX_PF_U8,          
        GX_PF_V8,          
        GX_PF_YUV420
    }
    #endregion

    /// <summary>
    /// Graphics primitive enums
    /// </summary>
    #region Primitives
    public enum GXPrimitive
    {
        /// <summary>
        /// Every value has its low three bits clear, so a byte carrying 0 to 7 there reads back as
        /// a primitive with &amp; 0xF8; 0x92 gives GX_TRIANGLES.
        /// </summary>
        GX_POINTS           = 0xB8,
        GX_LINES            = 0xA8,
        GX_LINESTRIP        = 0xB0,
        GX_TRIANGLES        = 0x90,
        GX_TRIANGLESTRIP    = 0x98,
        GX_TRIANGLEFAN      = 0xA0,
        GX_QUADS            = 0x80
    }
    #endregion

    /// <summary>
    /// Projection type enums
    /// </summary>
    #region Projection type

    public enum GXProjectionType
    {
        GX_PERSPECTIVE      = 0x00,
        GX_ORTHOGRAPHIC     = 0x01
    }
    #endregion

    /// Contains the enums dealing with the Texture Environment Engine registers
    #region TEV registers

    /// <summary>
    /// Tev alpha arg enums
    /// </summary>
    public enum GXTevAlphaArg
    {
        GX_CA_APREV     = 0x00,
        GX_CA_A0        = 0x01,
        GX_CA_A1        = 0x02,
        GX_CA_A2        = 0x03,
        GX_CA_TEXA      = 0x04,
        GX_CA_RASA      = 0x05,
        GX_CA_KONST     = 0x06,  // JaltaVo: always K3_A
        GX_CA_ZERO      = 0x07
    }

    /// <summary>
    /// Tev bias enums
    /// </summary>
    public enum GXTevBias
    {
        GX_TB_ZERO,
        GX_TB_ADDHALF,
        GX_TB_SUBHALF,
        GX_MAX_TEVBIAS
    }

    /// <summary>
    /// Tev color arg enums
    /// </summary>
    public enum GXTevColorArg
    {
        /// <summary>
        /// Up to 0x0B each source appears twice: the even value takes its color and the next odd
        /// value its alpha, as with C0 (0x02) and A0 (0x03).
        /// </summary>
        GX_CC_CPREV     = 0x00,
        GX_CC_APREV     = 0x01,
        GX_CC_C0        = 0x02,
        GX_CC_A0        = 0x03,
        GX_CC_C1        = 0x04,
        GX_CC_A1        = 0x05,
        GX_CC_C2        = 0x06,
        GX_CC_A2        = 0x07,
        GX_CC_TEXC      = 0x08,
        GX_CC_TEXA      = 0x09,
        GX_CC_RASC      = 0x0A,
        GX_CC_RASA      = 0x0B,
        GX_CC_ONE       = 0x0C, //12
        GX_CC_HALF      = 0x0D, //13
        GX_CC_KONST     = 0x0E,  // JaltaVo: always K3
        GX_CC_ZERO      = 0x0F
    }

    /// <summary>
    /// Tev color channel enums
    /// </summary>
    public enum GXTevColorChan
    {
        GX_CH_RED       = 0x00,
        GX_CH_GREEN     = 0x01,
        GX_CH_BLUE      = 0x02,
        GX_CH_ALPHA     = 0x03
    }

    /// <summary>
    /// Tev constant color enums
    /// </summary>
    public enum GXTevKColorID
    {
        GX_KCOLOR0,
        GX_KCOLOR1,
        GX_KCOLOR2,
        GX_KCOLOR3,
        GX_MAX_KCOLOR
    }

    /// <summary>
    /// Tev constant color selection enums
    /// </summary>
    public enum GXTevKColorSel
    {
        /// <summary>
        /// Values 0 to 7 select the fraction (8 - n)/8, so GX_TEV_KCSEL_5_8 is 3, giving 5/8.
        /// Values 8 to 0x0B have no name.
        /// </summary>
        GX_TEV_KCSEL_8_8    = 0,  // 1
        GX_TEV_KCSEL_7_8    = 1, 
        GX_TEV_KCSEL_6_8    = 2, 
        GX_TEV_KCSEL_5_8    = 3, 
        GX_TEV_KCSEL_4_8    = 4, 
        GX_TEV_KCSEL_3_8    = 5, 
        GX_TEV_KCSEL_2_8    = 6, 
        GX_TEV_KCSEL_1_8    = 7, 
        /// <summary>
        /// These aliases reuse values above, so a value such as 0 has two names; ToString may
        /// return either, and a switch cannot list both.
        /// </summary>
        GX_TEV_KCSEL_1      = GX_TEV_KCSEL_8_8,
        GX_TEV_KCSEL_3_4    = GX_TEV_KCSEL_6_8,
        GX_TEV_KCSEL_1_2    = GX_TEV_KCSEL_4_8, 
        GX_TEV_KCSEL_1_4    = GX_TEV_KCSEL_2_8, 
        GX_TEV_KCSEL_K0     = 0x0C, 
        GX_TEV_KCSEL_K1     = 0x0D, 
        GX_TEV_KCSEL_K2     = 0x0E, 
        GX_TEV_KCSEL_K3     = 0x0F, 
        /// <summary>
        /// From 0x10 up, subtract 0x10: the quotient by 4 picks the channel (R, G, B, A) and the
        /// remainder the K register. 0x16 gives 6, so channel 1 (G) and K2.
        /// </summary>
        GX_TEV_KCSEL_K0_R   = 0x10, 
        GX_TEV_KCSEL_K1_R   = 0x11, 
        GX_TEV_KCSEL_K2_R   = 0x12, 
        GX_TEV_KCSEL_K3_R   = 0x13, 
        GX_TEV_KCSEL_K0_G   = 0x14, 
        GX_TEV_KCSEL_K1_G   = 0x15, 
        GX_TEV_KCSEL_K2_G   = 0x16, 
        GX_TEV_KCSEL_K3_G   = 0x17, 
        GX_TEV_KCSEL_K0_B   = 0x18, 
        GX_TEV_KCSEL_K1_B   = 0x19, 
        GX_TEV_KCSEL_K2_B   = 0x1A, 
        GX_TEV_KCSEL_K3_B   = 0x1B, 
        GX_TEV_KCSEL_K0_A   = 0x1C, 
        GX_TEV_KCSEL_K1_A   = 0x1D, 
        GX_TEV_KCSEL_K2_A   = 0x1E, 
        GX_TEV_KCSEL_K3_A   = 0x1F  
    }

    /// <summary>
    /// Tev register enums
    /// </summary>
    public enum GXTevRegID
    {
        GX_TEVPREV,
        GX_TEVREG0,
        GX_TEVREG1,
        GX_TEVREG2,
        GX_MAX_TEVREG
    }

    /// <summary>
    /// Tev scale enums
    /// </summary>
    public enum GXTevScale
    {
        GX_CS_SCALE_1,
        GX_CS_SCALE_2,
        GX_CS_SCALE_4,
        GX_CS_DIVIDE_2,
        GX_MAX_TEVSCALE
    }

    /// <summary>
    /// Tev stage enums
    /// </summary>
    public enum GXTevStageID
    {
        /// <summary>
        /// Ordinals 0 to 15; GX_MAX_TEVSTAGE is 16, one past the last stage.
        /// </summary>
        GX_TEVSTAGE0,  GX_TEVSTAGE1,  GX_TEVSTAGE2,  GX_TEVSTAGE3, 
        GX_TEVSTAGE4,  GX_TEVSTAGE5,  GX_TEVSTAGE6,  GX_TEVSTAGE7,
        GX_TEVSTAGE8,  GX_TEVSTAGE9,  GX_TEVSTAGE10, GX_TEVSTAGE11,
        GX_TEVSTAGE12, GX_TEVSTAGE13, GX_TEVSTAGE14, GX_TEVSTAGE15,
        GX_MAX_TEVSTAGE
    };

    /// <summary>
    /// Tev swap enums
    /// </summary>
    public enum GXTevSwapSel
    {
        GX_TEV_SWAP0,
        GX_TEV_SWAP1,
        GX_TEV_SWAP2,
        GX_TEV_SWAP3,
        GX_MAX_TEVSWAP,
    }
    #endregion

    /// Contains the enum values dealing with textures applied to vertices
    #region Texture registers

    /// <summary>
    /// Texture anisotropy enums
    /// </summary>
    public enum GXTexAnisotropic
    {
        GX_ANISO_1,
        GX_ANISO_2,
        GX_ANISO_4,
        GX_MAX_ANISOTROPY
    }

    /// <summary>
    /// Texture coordinate ID enums
    /// </summary>
    public enum GXTexCoordID
    {
        GX_TEXCOORD0, 
        GX_TEXCOORD1, 
        GX_TEXCOORD2, 
        GX_TEXCOORD3,
        GX_TEXCOORD4, 
        GX_TEXCOORD5, 
        GX_TEXCOORD6, 
        GX_TEXCOORD7, 
        GX_MAX_TEXCOORD,
        /// <summary>
        /// GX_MAX_TEXCOORD (8) is a count; GX_TEXCOORD_NULL sits apart at 0xFF.
        /// </summary>
        GX_TEXCOORD_NULL = 0xFF
    }

    /// <summary>
    /// Texture interpolation filter enums
    /// </summary>
    public enum GXTexFilter
    {
        GX_NEAR,
        GX_LINEAR,
        GX_NEAR_MIP_NEAR,
        GX_LIN_MIP_NEAR,
        GX_NEAR_MIP_LIN,
        GX_LIN_MIP_LIN
    }

    /// <summary>
    /// Texture generation enums
    /// </summary>
    public enum GXTexGenSrc
    {
        GX_TG_POS       = 0, 
        GX_TG_NRM       = 1, 
        GX_TG_BINRM     = 2, 
        GX_TG_TANGENT   = 3, 
        GX_TG_TEX0      = 4, 
        GX_TG_TEX1      = 5, 
        GX_TG_TEX2      = 6, 
        GX_TG_TEX3      = 7, 
        GX_TG_TEX4      = 8, 
        GX_TG_TEX5      = 9, 
        GX_TG_TEX6      = 10, 
        GX_TG_TEX7      = 11, 
        GX_TG_TEXCOORD0 = 12, 
        GX_TG_TEXCOORD1 = 13, 
        GX_TG_TEXCOORD2 = 14, 
        GX_TG_TEXCOORD3 = 15, 
        GX_TG_TEXCOORD4 = 16, 
        GX_TG_TEXCOORD5 = 17, 
        GX_TG_TEXCOORD6 = 18,
        /// <summary>
        /// TEXCOORD sources stop at 6, so GX_TG_COLOR0 follows at 19.
        /// </summary>
        GX_TG_COLOR0    = 19,
        GX_TG_COLOR1    = 20
    }

    /// <summary>
    /// Texture matrix type enums
    /// </summary>
    public enum GXTexMtxType
    {
        GX_MTX3x4       = 0,
        GX_MTX2x4       = 1
    }

    /// <summary>
    /// Vertex format enums
    /// </summary>
    public enum GXVtxFmt
    {
        GX_VTXFMT0, 
        GX_VTXFMT1, 
        GX_VTXFMT2, 
        GX_VTXFMT3,
        GX_VTXFMT4, 
        GX_VTXFMT5, 
        GX_VTXFMT6, 
        GX_VTXFMT7, 
        GX_MAX_VTXFMT
    }

    /// <summary>
    /// 16-bit depth compression enums
    /// </summary>
    public enum GXZFmt16
    {
        GX_ZC_LINEAR = 0,
        GX_ZC_NEAR,
        GX_ZC_MID,
        GX_ZC_FAR
    }

    /// <summary>
    /// Texture Z enum
    /// </summary>
    public enum GXZTexOp
    {
        GX_ZT_DISABLE   = 0,
        GX_ZT_ADD       = 1,
        GX_ZT_REPLACE   = 2,
        GX_MAX_ZTEXOP
    }

    /// <summary>
    /// Texture format flag enums
    /// </summary>
    public enum GX_TF
    {
        /// <summary>
        /// Two distinct single bits, settable and testable together with | and &amp;.
        /// </summary>
        _GX_TF_CTF  = 0x20,
        _GX_TF_ZTF  = 0x10
    }
    #endregion
}
