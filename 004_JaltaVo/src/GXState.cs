using System;

namespace JaltaVo
{
    /// <summary>
    /// The GX enums the command decoder and the state classes name. Values are the hardware codes
    /// the capture writes; names sharing a value (as in GXCompCnt) print as either.
    /// </summary>
    #region Vertex attributes and their formats

    public enum GXBool
    {
        GX_FALSE = 0x00,
        GX_TRUE  = 0x01
    }

    public enum GXAttr
    {
        GX_VA_PNMTXIDX   = 0x00,
        GX_VA_TEX0MTXIDX = 0x01,
        GX_VA_TEX1MTXIDX = 0x02,
        GX_VA_TEX2MTXIDX = 0x03,
        GX_VA_TEX3MTXIDX = 0x04,
        GX_VA_TEX4MTXIDX = 0x05,
        GX_VA_TEX5MTXIDX = 0x06,
        GX_VA_TEX6MTXIDX = 0x07,
        GX_VA_TEX7MTXIDX = 0x08,
        GX_VA_POS        = 0x09,
        GX_VA_NRM        = 0x0A,
        GX_VA_CLR0       = 0x0B,
        GX_VA_CLR1       = 0x0C,
        GX_VA_TEX0       = 0x0D,
        GX_VA_TEX1       = 0x0E,
        GX_VA_TEX2       = 0x0F,
        GX_VA_TEX3       = 0x10,
        GX_VA_TEX4       = 0x11,
        GX_VA_TEX5       = 0x12,
        GX_VA_TEX6       = 0x13,
        GX_VA_TEX7       = 0x14,
        GX_POS_MTX_ARRAY = 0x15,
        GX_NRM_MTX_ARRAY = 0x16,
        GX_TEX_MTX_ARRAY = 0x17,
        GX_LIGHT_ARRAY   = 0x18,
        GX_VA_NBT        = 0x19,
        GX_VA_MAX_ATTR   = 0x1A,
        GX_VA_NULL       = 0xFF
    }

    public enum GXAttrType
    {
        GX_NONE    = 0x00,
        GX_DIRECT  = 0x01,
        GX_INDEX8  = 0x02,
        GX_INDEX16 = 0x03
    }

    public enum GXCompCnt
    {
        GX_POS_XY   = 0x00,
        GX_POS_XYZ  = 0x01,
        GX_NRM_XYZ  = 0x00,
        GX_NRM_NBT  = 0x01,
        GX_NRM_NBT3 = 0x02,
        GX_CLR_RGB  = 0x00,
        GX_CLR_RGBA = 0x01,
        GX_TEX_S    = 0x00,
        GX_TEX_ST   = 0x01
    }

    public enum GXCompCntPos
    {
        GX_POS_XY  = 0x00,
        GX_POS_XYZ = 0x01
    }

    public enum GXCompCntNorm
    {
        GX_NRM_XYZ  = 0x00,
        GX_NRM_NBT  = 0x01,
        GX_NRM_NBT3 = 0x02
    }

    public enum GXCompCntColor
    {
        GX_CLR_RGB  = 0x00,
        GX_CLR_RGBA = 0x01
    }

    public enum GXCompCntTex
    {
        GX_TEX_S  = 0x00,
        GX_TEX_ST = 0x01
    }

    public enum GXCompType
    {
        GX_U8     = 0x00,
        GX_S8     = 0x01,
        GX_U16    = 0x02,
        GX_S16    = 0x03,
        GX_F32    = 0x04,
        GX_RGB565 = 0x00,
        GX_RGB8   = 0x01,
        GX_RGBX8  = 0x02,
        GX_RGBA4  = 0x03,
        GX_RGBA6  = 0x04,
        GX_RGBA8  = 0x05
    }

    public enum GXPosNrmMtx
    {
        GX_PNMTX0 = 0x00,
        GX_PNMTX1 = 0x03,
        GX_PNMTX2 = 0x06,
        GX_PNMTX3 = 0x09,
        GX_PNMTX4 = 0x0C,
        GX_PNMTX5 = 0x0F,
        GX_PNMTX6 = 0x12,
        GX_PNMTX7 = 0x15,
        GX_PNMTX8 = 0x18,
        GX_PNMTX9 = 0x1B
    }

    public enum GXTexMtx
    {
        GX_TEXMTX0  = 0x1E,
        GX_TEXMTX1  = 0x21,
        GX_TEXMTX2  = 0x24,
        GX_TEXMTX3  = 0x27,
        GX_TEXMTX4  = 0x2A,
        GX_TEXMTX5  = 0x2D,
        GX_TEXMTX6  = 0x30,
        GX_TEXMTX7  = 0x33,
        GX_TEXMTX8  = 0x36,
        GX_TEXMTX9  = 0x39,
        GX_IDENTITY = 0x3C
    }

    #endregion

    #region Lighting

    public enum GXChannelID
    {
        GX_COLOR0      = 0x00,
        GX_COLOR1      = 0x01,
        GX_ALPHA0      = 0x02,
        GX_ALPHA1      = 0x03,
        GX_COLOR0A0    = 0x04,
        GX_COLOR1A1    = 0x05,
        GX_COLOR_ZERO  = 0x06,
        GX_ALPHA_BUMP  = 0x07,
        GX_ALPHA_BUMPN = 0x08,
        GX_COLOR_NULL  = 0xFF
    }

    public enum GXColorSrc
    {
        GX_SRC_REG = 0x00,
        GX_SRC_VTX = 0x01
    }

    public enum GXDiffuseFn
    {
        GX_DF_NONE  = 0x00,
        GX_DF_SIGN  = 0x01,
        GX_DF_CLAMP = 0x02
    }

    public enum GXAttnFn
    {
        GX_AF_SPEC = 0x00,
        GX_AF_SPOT = 0x01,
        GX_AF_NONE = 0x02
    }

    #endregion

    #region Textures and TEV

    public enum GXTexMapID
    {
        GX_TEXMAP0     = 0x00,
        GX_TEXMAP1     = 0x01,
        GX_TEXMAP2     = 0x02,
        GX_TEXMAP3     = 0x03,
        GX_TEXMAP4     = 0x04,
        GX_TEXMAP5     = 0x05,
        GX_TEXMAP6     = 0x06,
        GX_TEXMAP7     = 0x07,
        GX_MAX_TEXMAP  = 0x08,
        GX_TEXMAP_NULL = 0xFF,
        GX_TEX_DISABLE = 0x100
    }

    public enum GXTexGenType
    {
        GX_TG_MTX3x4 = 0x00,
        GX_TG_MTX2x4 = 0x01,
        GX_TG_BUMP0  = 0x02,
        GX_TG_BUMP1  = 0x03,
        GX_TG_BUMP2  = 0x04,
        GX_TG_BUMP3  = 0x05,
        GX_TG_BUMP4  = 0x06,
        GX_TG_BUMP5  = 0x07,
        GX_TG_BUMP6  = 0x08,
        GX_TG_BUMP7  = 0x09,
        GX_TG_SRTG   = 0x0A
    }

    public enum GXTevOp
    {
        GX_TEV_ADD           = 0x00,
        GX_TEV_SUB           = 0x01,
        GX_TEV_COMP_R8_GT    = 0x08,
        GX_TEV_COMP_R8_EQ    = 0x09,
        GX_TEV_COMP_GR16_GT  = 0x0A,
        GX_TEV_COMP_GR16_EQ  = 0x0B,
        GX_TEV_COMP_BGR24_GT = 0x0C,
        GX_TEV_COMP_BGR24_EQ = 0x0D,
        GX_TEV_COMP_RGB8_GT  = 0x0E,
        GX_TEV_COMP_RGB8_EQ  = 0x0F
    }

    public enum GXIndTexFormat
    {
        GX_ITF_8 = 0x00,
        GX_ITF_5 = 0x01,
        GX_ITF_4 = 0x02,
        GX_ITF_3 = 0x03
    }

    public enum GXIndTexBiasSel
    {
        GX_ITB_NONE = 0x00,
        GX_ITB_S    = 0x01,
        GX_ITB_T    = 0x02,
        GX_ITB_ST   = 0x03,
        GX_ITB_U    = 0x04,
        GX_ITB_SU   = 0x05,
        GX_ITB_TU   = 0x06,
        GX_ITB_STU  = 0x07
    }

    public enum GXIndTexAlphaSel
    {
        GX_ITBA_OFF = 0x00,
        GX_ITBA_S   = 0x01,
        GX_ITBA_T   = 0x02,
        GX_ITBA_U   = 0x03
    }

    #endregion

    #region Pixel processing

    public enum GXCompare
    {
        GX_NEVER   = 0x00,
        GX_LESS    = 0x01,
        GX_EQUAL   = 0x02,
        GX_LEQUAL  = 0x03,
        GX_GREATER = 0x04,
        GX_NEQUAL  = 0x05,
        GX_GEQUAL  = 0x06,
        GX_ALWAYS  = 0x07
    }

    public enum GXAlphaOp
    {
        GX_AOP_AND  = 0x00,
        GX_AOP_OR   = 0x01,
        GX_AOP_XOR  = 0x02,
        GX_AOP_XNOR = 0x03
    }

    public enum GXBlendMode
    {
        GX_BM_NONE     = 0x00,
        GX_BM_BLEND    = 0x01,
        GX_BM_LOGIC    = 0x02,
        GX_BM_SUBTRACT = 0x03
    }

    public enum GXBlendFactor
    {
        GX_BL_ZERO        = 0x00,
        GX_BL_ONE         = 0x01,
        GX_BL_SRCCLR      = 0x02,
        GX_BL_INVSRCCLR   = 0x03,
        GX_BL_SRCALPHA    = 0x04,
        GX_BL_INVSRCALPHA = 0x05,
        GX_BL_DSTALPHA    = 0x06,
        GX_BL_INVDSTALPHA = 0x07,
        GX_BL_DSTCLR      = 0x02,
        GX_BL_INVDSTCLR   = 0x03
    }

    public enum GXCullMode
    {
        GX_CULL_NONE  = 0x00,
        GX_CULL_FRONT = 0x01,
        GX_CULL_BACK  = 0x02,
        GX_CULL_ALL   = 0x03
    }

    public enum GXFogType
    {
        GX_FOG_NONE          = 0x00,
        GX_FOG_PERSP_LIN     = 0x02,
        GX_FOG_PERSP_EXP     = 0x04,
        GX_FOG_PERSP_EXP2    = 0x05,
        GX_FOG_PERSP_REVEXP  = 0x06,
        GX_FOG_PERSP_REVEXP2 = 0x07,
        GX_FOG_ORTHO_LIN     = 0x0A,
        GX_FOG_ORTHO_EXP     = 0x0C,
        GX_FOG_ORTHO_EXP2    = 0x0D,
        GX_FOG_ORTHO_REVEXP  = 0x0E,
        GX_FOG_ORTHO_REVEXP2 = 0x0F
    }

    #endregion
}
