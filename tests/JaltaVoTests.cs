using JaltaVo;
using Swizzler;
using Xunit;

namespace Tests
{
    public class JaltaVoTests
    {
        [Fact]
        public void TextureLevelsArePaddedToWholeTiles()
        {
            Assert.Equal(2048, TextureObject.GXTextureSize(GXTexFmt.GX_TF_I4, 64, 64));
            Assert.Equal(32, TextureObject.GXTextureSize(GXTexFmt.GX_TF_CMPR, 1, 1));
            Assert.Equal(64, TextureObject.GXTextureSize(GXTexFmt.GX_TF_I8, 10, 1));
            Assert.Equal(8 * 4 * 2, TextureObject.GXTextureSize(GXTexFmt.GX_TF_RGB565, 5, 3));
            Assert.Equal(8 * 4 * 4, TextureObject.GXTextureSize(GXTexFmt.GX_TF_RGBA8, 5, 3));
        }

        [Fact]
        public void VertexDescriptionShowsTheGXNames()
        {
            GfxStateGeomAndVerts state = new GfxStateGeomAndVerts();
            state.SetVtxDesc((int)GXAttr.GX_VA_POS, (int)GXAttrType.GX_INDEX16);
            state.SetVtxAttrFmt(0, (int)GXAttr.GX_VA_CLR0, (int)GXCompCnt.GX_CLR_RGBA, (int)GXCompType.GX_RGBA8, 0);
            Assert.Contains(state.TVData, l => l.StartsWith("VTX GX_VA_POS  Type = GX_INDEX16"));
            Assert.Contains(state.TVData, l => l.StartsWith("Attr GX_VA_CLR0  Cnt = GX_") && l.Contains("Type = GX_RGBA8"));
            state.ClearVtxDesc();
            Assert.Contains(state.TVData, l => l.StartsWith("VTX GX_VA_POS  Type = GX_NONE"));
        }

        [Fact]
        public void AlphaChannelsWriteTheirColourAndAlphaSlots()
        {
            GfxStateLighting state = new GfxStateLighting();
            state.SetChanCtrl((int)GXChannelID.GX_ALPHA1, (int)GXBool.GX_TRUE, (int)GXColorSrc.GX_SRC_VTX, 0, 3, (int)GXDiffuseFn.GX_DF_CLAMP, (int)GXAttnFn.GX_AF_SPOT);
            Assert.StartsWith("Channel GX_COLOR1 enable = GX_TRUE ambsrc = GX_SRC_VTX", state.TVData[2]);
            Assert.Contains("difffn = GX_DF_CLAMP attnfn = GX_AF_SPOT", state.TVData[4]);
            Assert.Contains("enable =  ambsrc", state.TVData[1]);
            state.Initialize();
            Assert.Contains("enable =  ambsrc", state.TVData[4]);
        }

        [Fact]
        public void TextureMapsAndScissorStartUnsetAndListWhatIsBound()
        {
            GfxStateTextures textures = new GfxStateTextures();
            textures[(int)GXTexMapID.GX_TEXMAP1] = 5;
            textures.DebugMissingCommand.Append("SetFoo");
            Assert.Equal("GX_TEXMAP0 = -1", textures.TVData[0]);
            Assert.Equal("GX_TEXMAP1 = 5", textures.TVData[1]);
            Assert.Equal("Unknown command = SetFoo", textures.TVData[8]);
            textures.Initialize();
            Assert.Equal(-1, textures[1]);
            Assert.Equal(8, textures.TVData.Count);

            GfxStateClipAndCull clip = new GfxStateClipAndCull();
            clip.CullModeMode = (int)GXCullMode.GX_CULL_BACK;
            Assert.Equal("CullMode = GX_CULL_BACK", clip.TVData[4]);
            Assert.Equal("ScissorW = 640", clip.TVData[2]);
        }

        [Fact]
        public void InitializeForgetsTheMatricesOfAnEarlierReplay()
        {
            GfxStateTransAndMatrix state = new GfxStateTransAndMatrix();
            string fresh = string.Join("|", state.TVData);
            state.ProjectionType = 1;
            state.ProjectionMtx(0, 2.5f);
            state.PosMtx((int)GXPosNrmMtx.GX_PNMTX1, 3, 4.0f);
            state.NrmMtx(0, 8, 5.0f);
            state.TexMtx2x4((int)GXTexMtx.GX_TEXMTX9, 11, 6.0f);
            Assert.NotEqual(fresh, string.Join("|", state.TVData));
            state.Initialize();
            Assert.Equal(fresh, string.Join("|", state.TVData));
        }
    }
}
