/*
 * Turns one tokenised graphics command into a comma-separated display line and gives every such
 * command the same blue brush. The constructor only forwards its inputs to GfxCmdBase. CmdData
 * then reads the inherited CmdArgs, where token 0 is the command name and picks the switch case.
 * Each case walks every token, puts a comma before it and copies it as text. At positions set by
 * that case (in two cases chosen by an earlier token), it instead parses the token as an integer
 * and writes the name of the matching enum member. The line always starts with "Command", and a
 * name with no case gets " NOT DEFINED!" and all its tokens verbatim.
 */
using System;
using Swizzler;
using System.Linq;
using System.Text;

namespace JaltaVo
{
    /// <summary>
    /// Adds no fields of its own, and both overrides compute their value on every read, so nothing
    /// is cached between calls.
    /// </summary>
    public class GfxCmdCommand : GfxCmdBase
    {
        /// <summary>
        /// Has an empty body: all four arguments, toks included by reference, go straight to the
        /// GfxCmdBase constructor, so whatever fills CmdArgs is not done in this class.
        /// </summary>
        public GfxCmdCommand(int frameIndex, int batchIndex, int cmdIndex, ref string[] toks)
            : base(frameIndex, batchIndex, cmdIndex, ref toks)
        {
        }

        /// <summary>
        /// Rebuilds the string on every read. Each case prefixes every token with a comma, token 0
        /// included, so the command name appears both as the case selector and as the first field.
        /// For example, tokens SetCullMode,1 give "Command,SetCullMode," followed by the GXCullMode
        /// name for 1. A non-integer token at a converted position makes int.Parse throw, and the
        /// exception leaves this getter. Only converted positions have to hold integers.
        /// </summary>
        public override string CmdData
        {
            get
            {
                // The 256 is only the starting capacity. The builder grows as needed for longer
                // lists such as the matrix loads.
                StringBuilder sb = new StringBuilder("Command", 256);

                // String switch matching is exact and case-sensitive, so a command name that
                // differs only in letter case falls to the default branch. CmdArgs must hold at
                // least one token for this lookup.
                switch (CmdArgs[0])
                {
                    #region SetNumChans,SetNumTevStages,SetNumTexGens,SetNumIndStages,SetScissor,SetViewport,SetTexCopySrc,TextureSlot,Clear,PixModeSync,InvalidateTexAll,InvalidateVtxCache,ClearVtxDesc,DrawDone,DrawInstances
                    // None of these commands has an argument this formatter translates, so they
                    // share one body that copies every token verbatim.
                    case "SetNumChans":
                    case "SetNumTevStages":
                    case "SetNumTexGens":
                    case "SetNumIndStages":
                    case "SetScissor":
                    case "SetViewport":
                    case "SetTexCopySrc":
                    case "TextureSlot":
                    case "Clear":
                    case "PixModeSync":
                    case "InvalidateTexAll":
                    case "InvalidateVtxCache":
                    case "ClearVtxDesc":
                    case "DrawDone":
                    case "DrawInstances":
                        // A foreach is enough here because no position needs special handling. For
                        // example, tokens Clear,0 give "Command,Clear,0".
                        foreach (string arg in CmdArgs)
                        {
                            sb.Append(",");
                            sb.Append(arg);
                        }

                        break;
                    #endregion SetNumChans,SetNumTevStages,SetNumTexGens,SetNumIndStages,SetScissor,SetViewport,SetTexCopySrc,TextureSlot,Clear,PixModeSync,InvalidateTexAll,InvalidateVtxCache,ClearVtxDesc,DrawDone,DrawInstances

                    #region LoadTexObj
                    // Layout: positions 3 and 4 are read as GXTexFilter, 8 and 9 as GXBool, and 10
                    // as GXTexAnisotropic. Positions 0–2, 5–7 and anything after 10 are copied
                    // raw.
                    case "LoadTexObj":
                        for (int i = 0; i < CmdArgs.Count; ++i)
                        {
                            sb.Append(",");
                            // Enum.GetName returns null for an integer that is not a defined
                            // member, and appending a null string adds nothing. An out-of-range
                            // value therefore shows as an empty field between two commas rather
                            // than stopping the output.
                            if (i == 3 || i == 4)
                            {
                                // int.Parse uses the default integer style, which accepts an
                                // optional sign and surrounding whitespace but not hex or
                                // decimals, so positions 3 and 4 must be plain whole numbers.
                                sb.Append(Enum.GetName(typeof(GXTexFilter), int.Parse(CmdArgs[i])));
                            }
                            else if (i == 8 || i == 9)
                            {
                                // Both flag positions go through the same GXBool lookup, so a
                                // value that is neither of its defined members leaves that field
                                // empty.
                                sb.Append(Enum.GetName(typeof(GXBool), int.Parse(CmdArgs[i])));
                            }
                            else if (i == 10)
                            {
                                sb.Append(Enum.GetName(typeof(GXTexAnisotropic), int.Parse(CmdArgs[i])));
                            }
                            else
                            {
                                sb.Append(CmdArgs[i]);
                            }
                        }

                        break;
                    #endregion LoadTexObj

                    #region CallDisplayList
                    // Only position 1 is converted, to a GXPrimitive name. Every other token is
                    // copied untouched, and int.Parse never sees it.
                    case "CallDisplayList":
                        for (int i = 0; i < CmdArgs.Count; ++i)
                        {
                            sb.Append(",");
                            if (i == 1)
                            {
                                // For example, tokens CallDisplayList,x,y keep x and y as given
                                // except that y, at position 1, is replaced by its GXPrimitive
                                // name. Here y must therefore be an integer.
                                sb.Append(Enum.GetName(typeof(GXPrimitive), int.Parse(CmdArgs[i])));
                            }
                            else
                            {
                                sb.Append(CmdArgs[i]);
                            }
                        }

                        break;
                    #endregion CallDisplayList

                    #region SetProjection
                    // Position 17 is the only converted field, to GXProjectionType, so positions 1
                    // through 16 (sixteen tokens) pass through raw. A list that ends before
                    // position 17 converts nothing at all.
                    case "SetProjection":
                        for (int i = 0; i < CmdArgs.Count; ++i)
                        {
                            sb.Append(",");
                            if (i == 17)
                            {
                                sb.Append(Enum.GetName(typeof(GXProjectionType), int.Parse(CmdArgs[i])));
                            }
                            else
                            {
                                sb.Append(CmdArgs[i]);
                            }
                        }

                        break;
                    #endregion SetProjection

                    #region SetIndTexMtx
                    // Only position 1 is converted, to the GXIndTexMtxID name. All later tokens
                    // stay as written.
                    case "SetIndTexMtx":
                        for (int i = 0; i < CmdArgs.Count; ++i)
                        {
                            sb.Append(",");
                            if (i == 1)
                            {
                                sb.Append(Enum.GetName(typeof(GXIndTexMtxID), int.Parse(CmdArgs[i])));
                            }
                            else
                            {
                                sb.Append(CmdArgs[i]);
                            }
                        }

                        break;
                    #endregion SetIndTexMtx

                    #region LoadPosMtxImm
                    // Position 13 is the one converted field, to GXPosNrmMtx, which leaves
                    // positions 1 to 12 (twelve tokens) copied raw ahead of it.
                    case "LoadPosMtxImm":
                        for (int i = 0; i < CmdArgs.Count; ++i)
                        {
                            sb.Append(",");
                            // If the list has fewer than fourteen tokens this branch is never
                            // taken, and the line is made only of raw tokens.
                            if (i == 13)
                            {
                                sb.Append(Enum.GetName(typeof(GXPosNrmMtx), int.Parse(CmdArgs[i])));
                            }
                            else
                            {
                                sb.Append(CmdArgs[i]);
                            }
                        }

                        break;
                    #endregion LoadPosMtxImm

                    #region LoadTexMtxImm2x4
                    // Two converted positions sit at the end: 9 as GXTexMtx and 10 as
                    // GXTexMtxType. That leaves positions 1–8 (eight tokens) raw in front of them.
                    case "LoadTexMtxImm2x4":
                        for (int i = 0; i < CmdArgs.Count; ++i)
                        {
                            sb.Append(",");
                            switch (i)
                            {
                                // The switch-on-index form behaves the same as the if chains used
                                // elsewhere. Any index without a label goes to default and is
                                // copied raw.
                                case 9:
                                    sb.Append(Enum.GetName(typeof(GXTexMtx), int.Parse(CmdArgs[i])));
                                    break;
                                case 10:
                                    sb.Append(Enum.GetName(typeof(GXTexMtxType), int.Parse(CmdArgs[i])));
                                    break;
                                default:
                                    sb.Append(CmdArgs[i]);
                                    break;
                            }
                        }

                        break;
                    #endregion LoadTexMtxImm2x4

                    #region LoadTexMtxImm3x4
                    // Same shape as the 2x4 case but shifted: 13 is GXTexMtx and 14 is
                    // GXTexMtxType, so twelve raw tokens (positions 1–12) come first.
                    case "LoadTexMtxImm3x4":
                        for (int i = 0; i < CmdArgs.Count; ++i)
                        {
                            sb.Append(",");
                            switch (i)
                            {
                                case 13:
                                    sb.Append(Enum.GetName(typeof(GXTexMtx), int.Parse(CmdArgs[i])));
                                    break;
                                case 14:
                                    sb.Append(Enum.GetName(typeof(GXTexMtxType), int.Parse(CmdArgs[i])));
                                    break;
                                default:
                                    sb.Append(CmdArgs[i]);
                                    break;
                            }
                        }

                        break;
                    #endregion LoadTexMtxImm3x4

                    #region LoadNrmMtxImm
                    // Shares the LoadPosMtxImm layout, with position 13 as GXPosNrmMtx and
                    // positions 1–12 raw. The two cases are separate copies, so editing one does
                    // not change the other.
                    case "LoadNrmMtxImm":
                        for (int i = 0; i < CmdArgs.Count; ++i)
                        {
                            sb.Append(",");
                            if (i == 13)
                            {
                                sb.Append(Enum.GetName(typeof(GXPosNrmMtx), int.Parse(CmdArgs[i])));
                            }
                            else
                            {
                                sb.Append(CmdArgs[i]);
                            }
                        }

                        break;
                    #endregion LoadNrmMtxImm

                    #region SetTevOrder
                    // The case labels run in descending order, but switch matching does not depend
                    // on label order. The layout is 1 GXTevStageID, 2 GXTexCoordID, 3 GXTexMapID
                    // and 4 GXChannelID, with position 0 and anything past 4 raw.
                    case "SetTevOrder":
                        for (int i = 0; i < CmdArgs.Count; ++i)
                        {
                            sb.Append(",");
                            // The four converted positions are contiguous, so a list of exactly
                            // five tokens has every argument translated and only the command name
                            // copied verbatim.
                            switch (i)
                            {
                                case 4:
                                    sb.Append(Enum.GetName(typeof(GXChannelID), int.Parse(CmdArgs[i])));
                                    break;
                                case 3:
                                    sb.Append(Enum.GetName(typeof(GXTexMapID), int.Parse(CmdArgs[i])));
                                    break;
                                case 2:
                                    sb.Append(Enum.GetName(typeof(GXTexCoordID), int.Parse(CmdArgs[i])));
                                    break;
                                case 1:
                                    sb.Append(Enum.GetName(typeof(GXTevStageID), int.Parse(CmdArgs[i])));
                                    break;
                                default:
                                    sb.Append(CmdArgs[i]);
                                    break;
                            }
                        }

                        break;
                    #endregion SetTevOrder

                    #region SetTevSwapModeTable
                    // Position 1 is named from GXTevSwapSel, and positions 2 to 5 each go through
                    // GXTevColorChan. The four labels contain identical code, so one lookup type
                    // covers four fields.
                    case "SetTevSwapModeTable":
                        for (int i = 0; i < CmdArgs.Count; ++i)
                        {
                            sb.Append(",");
                            switch (i)
                            {
                                // Positions 5, 4, 3 and 2 are handled the same way, so swapping
                                // two of these tokens swaps their names in the output unchanged.
                                case 5:
                                    sb.Append(Enum.GetName(typeof(GXTevColorChan), int.Parse(CmdArgs[i])));
                                    break;
                                case 4:
                                    sb.Append(Enum.GetName(typeof(GXTevColorChan), int.Parse(CmdArgs[i])));
                                    break;
                                case 3:
                                    sb.Append(Enum.GetName(typeof(GXTevColorChan), int.Parse(CmdArgs[i])));
                                    break;
                                case 2:
                                    sb.Append(Enum.GetName(typeof(GXTevColorChan), int.Parse(CmdArgs[i])));
                                    break;
                                // Position 1 uses a different enum from positions 2–5, so the same
                                // integer can print as different names depending on where it
                                // appears.
                                case 1:
                                    sb.Append(Enum.GetName(typeof(GXTevSwapSel), int.Parse(CmdArgs[i])));
                                    break;
                                default:
                                    sb.Append(CmdArgs[i]);
                                    break;
                            }
                        }

                        break;
                    #endregion SetTevSwapModeTable

                    #region SetTevColorIn
                    // Position 1 names the stage through GXTevStageID, and positions 2 through 5
                    // all use GXTevColorArg. Anything after 5 is raw.
                    case "SetTevColorIn":
                        for (int i = 0; i < CmdArgs.Count; ++i)
                        {
                            sb.Append(",");
                            switch (i)
                            {
                                case 5:
                                    sb.Append(Enum.GetName(typeof(GXTevColorArg), int.Parse(CmdArgs[i])));
                                    break;
                                case 4:
                                    sb.Append(Enum.GetName(typeof(GXTevColorArg), int.Parse(CmdArgs[i])));
                                    break;
                                case 3:
                                    sb.Append(Enum.GetName(typeof(GXTevColorArg), int.Parse(CmdArgs[i])));
                                    break;
                                case 2:
                                    sb.Append(Enum.GetName(typeof(GXTevColorArg), int.Parse(CmdArgs[i])));
                                    break;
                                // The stage index at position 1 is shared with the alpha, op,
                                // indirect and konst-select cases, which all read it as
                                // GXTevStageID.
                                case 1:
                                    sb.Append(Enum.GetName(typeof(GXTevStageID), int.Parse(CmdArgs[i])));
                                    break;
                                default:
                                    sb.Append(CmdArgs[i]);
                                    break;
                            }
                        }

                        break;
                    #endregion SetTevColorIn

                    #region SetTevAlphaIn
                    // Mirrors SetTevColorIn exactly but looks up positions 2–5 in GXTevAlphaArg.
                    // The two cases are independent copies.
                    case "SetTevAlphaIn":
                        for (int i = 0; i < CmdArgs.Count; ++i)
                        {
                            sb.Append(",");
                            switch (i)
                            {
                                case 5:
                                    sb.Append(Enum.GetName(typeof(GXTevAlphaArg), int.Parse(CmdArgs[i])));
                                    break;
                                case 4:
                                    sb.Append(Enum.GetName(typeof(GXTevAlphaArg), int.Parse(CmdArgs[i])));
                                    break;
                                case 3:
                                    sb.Append(Enum.GetName(typeof(GXTevAlphaArg), int.Parse(CmdArgs[i])));
                                    break;
                                case 2:
                                    sb.Append(Enum.GetName(typeof(GXTevAlphaArg), int.Parse(CmdArgs[i])));
                                    break;
                                case 1:
                                    sb.Append(Enum.GetName(typeof(GXTevStageID), int.Parse(CmdArgs[i])));
                                    break;
                                default:
                                    sb.Append(CmdArgs[i]);
                                    break;
                            }
                        }

                        break;
                    #endregion SetTevAlphaIn

                    #region SetTevColorOp
                    // Six converted positions run 1 to 6: stage, GXTevOp, GXTevBias, GXTevScale, a
                    // GXBool flag and the GXTevRegID output register. Anything beyond 6 stays raw.
                    case "SetTevColorOp":
                        for (int i = 0; i < CmdArgs.Count; ++i)
                        {
                            sb.Append(",");
                            switch (i)
                            {
                                // Position 6 uses the same GXTevRegID lookup that SetTevColor uses
                                // for its position 1.
                                case 6:
                                    sb.Append(Enum.GetName(typeof(GXTevRegID), int.Parse(CmdArgs[i])));
                                    break;
                                case 5:
                                    sb.Append(Enum.GetName(typeof(GXBool), int.Parse(CmdArgs[i])));
                                    break;
                                case 4:
                                    sb.Append(Enum.GetName(typeof(GXTevScale), int.Parse(CmdArgs[i])));
                                    break;
                                case 3:
                                    sb.Append(Enum.GetName(typeof(GXTevBias), int.Parse(CmdArgs[i])));
                                    break;
                                case 2:
                                    sb.Append(Enum.GetName(typeof(GXTevOp), int.Parse(CmdArgs[i])));
                                    break;
                                case 1:
                                    sb.Append(Enum.GetName(typeof(GXTevStageID), int.Parse(CmdArgs[i])));
                                    break;
                                default:
                                    sb.Append(CmdArgs[i]);
                                    break;
                            }
                        }

                        break;
                    #endregion SetTevColorOp

                    #region SetTevAlphaOp
                    // Repeats the SetTevColorOp layout position for position. A change to one
                    // layout must be made in both cases to keep their output consistent.
                    case "SetTevAlphaOp":
                        for (int i = 0; i < CmdArgs.Count; ++i)
                        {
                            sb.Append(",");
                            switch (i)
                            {
                                case 6:
                                    sb.Append(Enum.GetName(typeof(GXTevRegID), int.Parse(CmdArgs[i])));
                                    break;
                                case 5:
                                    sb.Append(Enum.GetName(typeof(GXBool), int.Parse(CmdArgs[i])));
                                    break;
                                case 4:
                                    sb.Append(Enum.GetName(typeof(GXTevScale), int.Parse(CmdArgs[i])));
                                    break;
                                case 3:
                                    sb.Append(Enum.GetName(typeof(GXTevBias), int.Parse(CmdArgs[i])));
                                    break;
                                case 2:
                                    sb.Append(Enum.GetName(typeof(GXTevOp), int.Parse(CmdArgs[i])));
                                    break;
                                case 1:
                                    sb.Append(Enum.GetName(typeof(GXTevStageID), int.Parse(CmdArgs[i])));
                                    break;
                                default:
                                    sb.Append(CmdArgs[i]);
                                    break;
                            }
                        }

                        break;
                    #endregion SetTevAlphaOp

                    #region SetIndTexOrder
                    // Position 1 is the indirect stage (GXIndTexStageID), 2 the GXTexCoordID and 3
                    // the GXTexMapID. This is the reverse of SetTevOrder's label order but the
                    // same idea of naming each slot.
                    case "SetIndTexOrder":
                        for (int i = 0; i < CmdArgs.Count; ++i)
                        {
                            sb.Append(",");
                            switch (i)
                            {
                                case 3:
                                    sb.Append(Enum.GetName(typeof(GXTexMapID), int.Parse(CmdArgs[i])));
                                    break;
                                case 2:
                                    sb.Append(Enum.GetName(typeof(GXTexCoordID), int.Parse(CmdArgs[i])));
                                    break;
                                case 1:
                                    sb.Append(Enum.GetName(typeof(GXIndTexStageID), int.Parse(CmdArgs[i])));
                                    break;
                                default:
                                    sb.Append(CmdArgs[i]);
                                    break;
                            }
                        }

                        break;
                    #endregion SetIndTexOrder

                    #region SetIndTexCoordScale
                    // Position 1 is the indirect stage, and positions 2 and 3 are two scales that
                    // share GXIndTexScale. Anything after 3 is raw.
                    case "SetIndTexCoordScale":
                        for (int i = 0; i < CmdArgs.Count; ++i)
                        {
                            sb.Append(",");
                            switch (i)
                            {
                                case 3:
                                    sb.Append(Enum.GetName(typeof(GXIndTexScale), int.Parse(CmdArgs[i])));
                                    break;
                                case 2:
                                    sb.Append(Enum.GetName(typeof(GXIndTexScale), int.Parse(CmdArgs[i])));
                                    break;
                                case 1:
                                    sb.Append(Enum.GetName(typeof(GXIndTexStageID), int.Parse(CmdArgs[i])));
                                    break;
                                default:
                                    sb.Append(CmdArgs[i]);
                                    break;
                            }
                        }

                        break;
                    #endregion SetIndTexCoordScale

                    #region SetTevIndirect
                    // Ten positions, 1 through 10, are all converted. 1 is the TEV stage, 2 the
                    // indirect stage, 3 the format, 4 the bias select and 5 the matrix ID. 6 and 7
                    // are two GXIndTexWrap values, 8 and 9 two GXBool flags, and 10 the alpha
                    // select.
                    case "SetTevIndirect":
                        for (int i = 0; i < CmdArgs.Count; ++i)
                        {
                            sb.Append(",");
                            switch (i)
                            {
                                // Because every index from 1 to 10 has a label, only token 0 and
                                // tokens past 10 reach the default branch.
                                case 10:
                                    sb.Append(Enum.GetName(typeof(GXIndTexAlphaSel), int.Parse(CmdArgs[i])));
                                    break;
                                case 9:
                                    sb.Append(Enum.GetName(typeof(GXBool), int.Parse(CmdArgs[i])));
                                    break;
                                case 8:
                                    sb.Append(Enum.GetName(typeof(GXBool), int.Parse(CmdArgs[i])));
                                    break;
                                case 7:
                                    sb.Append(Enum.GetName(typeof(GXIndTexWrap), int.Parse(CmdArgs[i])));
                                    break;
                                case 6:
                                    sb.Append(Enum.GetName(typeof(GXIndTexWrap), int.Parse(CmdArgs[i])));
                                    break;
                                case 5:
                                    sb.Append(Enum.GetName(typeof(GXIndTexMtxID), int.Parse(CmdArgs[i])));
                                    break;
                                case 4:
                                    sb.Append(Enum.GetName(typeof(GXIndTexBiasSel), int.Parse(CmdArgs[i])));
                                    break;
                                case 3:
                                    sb.Append(Enum.GetName(typeof(GXIndTexFormat), int.Parse(CmdArgs[i])));
                                    break;
                                case 2:
                                    sb.Append(Enum.GetName(typeof(GXIndTexStageID), int.Parse(CmdArgs[i])));
                                    break;
                                case 1:
                                    sb.Append(Enum.GetName(typeof(GXTevStageID), int.Parse(CmdArgs[i])));
                                    break;
                                default:
                                    sb.Append(CmdArgs[i]);
                                    break;
                            }
                        }

                        break;
                    #endregion SetTevIndirect

                    #region SetTevColor
                    // Only position 1 is converted, to GXTevRegID. The colour values after it are
                    // copied as text, so they need not be integers.
                    case "SetTevColor":
                        for (int i = 0; i < CmdArgs.Count; ++i)
                        {
                            sb.Append(",");
                            if (i == 1)
                            {
                                sb.Append(Enum.GetName(typeof(GXTevRegID), int.Parse(CmdArgs[i])));
                            }
                            else
                            {
                                sb.Append(CmdArgs[i]);
                            }
                        }

                        break;
                    #endregion SetTevColor

                    #region SetTevKColor
                    // Same shape as SetTevColor, but position 1 is looked up in GXTevKColorID
                    // instead of GXTevRegID.
                    case "SetTevKColor":
                        for (int i = 0; i < CmdArgs.Count; ++i)
                        {
                            sb.Append(",");
                            if (i == 1)
                            {
                                sb.Append(Enum.GetName(typeof(GXTevKColorID), int.Parse(CmdArgs[i])));
                            }
                            else
                            {
                                sb.Append(CmdArgs[i]);
                            }
                        }

                        break;
                    #endregion SetTevKColor

                    #region SetTevKColorSel
                    // Position 1 is the stage and position 2 the GXTevKColorSel. Anything after
                    // them is raw.
                    case "SetTevKColorSel":
                        for (int i = 0; i < CmdArgs.Count; ++i)
                        {
                            sb.Append(",");
                            switch (i)
                            {
                                case 2:
                                    sb.Append(Enum.GetName(typeof(GXTevKColorSel), int.Parse(CmdArgs[i])));
                                    break;
                                case 1:
                                    sb.Append(Enum.GetName(typeof(GXTevStageID), int.Parse(CmdArgs[i])));
                                    break;
                                default:
                                    sb.Append(CmdArgs[i]);
                                    break;
                            }
                        }

                        break;
                    #endregion SetTevKColorSel

                    #region SetVtxDesc
                    // Position 1 is the vertex attribute (GXAttr) and position 2 how it is
                    // supplied (GXAttrType). Other tokens are raw.
                    case "SetVtxDesc":
                        for (int i = 0; i < CmdArgs.Count; ++i)
                        {
                            sb.Append(",");
                            switch (i)
                            {
                                case 2:
                                    sb.Append(Enum.GetName(typeof(GXAttrType), int.Parse(CmdArgs[i])));
                                    break;
                                case 1:
                                    sb.Append(Enum.GetName(typeof(GXAttr), int.Parse(CmdArgs[i])));
                                    break;
                                default:
                                    sb.Append(CmdArgs[i]);
                                    break;
                            }
                        }

                        break;
                    #endregion SetVtxDesc

                    #region SetVtxAttrFmt
                    // The only case where one token's name depends on another: position 2's
                    // attribute decides which component-count enum names position 3.
                    case "SetVtxAttrFmt":
                        // The loop always handles position 2 before position 3, so curAttr is set
                        // from the token before it is read. The GX_VA_NULL start value satisfies
                        // definite assignment, and because it matches no branch a list shorter
                        // than three tokens is unaffected.
                        GXAttr curAttr = GXAttr.GX_VA_NULL;
                        for (int i = 0; i < CmdArgs.Count; ++i)
                        {
                            sb.Append(",");
                            switch (i)
                            {
                                case 1:
                                    sb.Append(Enum.GetName(typeof(GXVtxFmt), int.Parse(CmdArgs[i])));
                                    break;
                                case 2:
                                    // Enum.Parse accepts a numeric string as well as a member
                                    // name, and a number with no defined member still yields that
                                    // value. The following int.Parse on the same token still
                                    // requires it to be an integer.
                                    curAttr = (GXAttr)Enum.Parse(typeof(GXAttr), CmdArgs[i]);
                                    sb.Append(Enum.GetName(typeof(GXAttr), int.Parse(CmdArgs[i])));
                                    break;
                                case 3:
                                    // Position, normal, colour 0 or 1, and texture attributes each
                                    // have their own component-count enum. Any other attribute,
                                    // for example a matrix index, gets its position-3 token copied
                                    // raw.
                                    if (curAttr == GXAttr.GX_VA_POS)
                                    {
                                        sb.Append(Enum.GetName(typeof(GXCompCntPos), int.Parse(CmdArgs[i])));
                                    }
                                    else if (curAttr == GXAttr.GX_VA_NRM)
                                    {
                                        sb.Append(Enum.GetName(typeof(GXCompCntNorm), int.Parse(CmdArgs[i])));
                                    }
                                    else if (curAttr == GXAttr.GX_VA_CLR0 || curAttr == GXAttr.GX_VA_CLR1)
                                    {
                                        sb.Append(Enum.GetName(typeof(GXCompCntColor), int.Parse(CmdArgs[i])));
                                    }
                                    else if (curAttr >= GXAttr.GX_VA_TEX0 && curAttr <= GXAttr.GX_VA_TEX7)
                                    {
                                        // The range test counts as texture any GXAttr whose value
                                        // lies between GX_VA_TEX0 and GX_VA_TEX7 inclusive. It
                                        // therefore covers exactly those eight members only if
                                        // they are numbered one after another.
                                        sb.Append(Enum.GetName(typeof(GXCompCntTex), int.Parse(CmdArgs[i])));
                                    }
                                    else
                                    {
                                        sb.Append(CmdArgs[i]);
                                    }
                                    break;
                                // Position 4 uses GXCompType whatever the attribute is, and does
                                // not consult curAttr.
                                case 4:
                                    sb.Append(Enum.GetName(typeof(GXCompType), int.Parse(CmdArgs[i])));
                                    break;
                                default:
                                    sb.Append(CmdArgs[i]);
                                    break;
                            }
                        }

                        break;
                    #endregion SetVtxAttrFmt

                    #region SetZTexture
                    // Position 1 is the GXZTexOp and position 2 the GXTexFmt. The chain tests 2
                    // first, but since each test matches one index the order has no effect.
                    case "SetZTexture":
                        for (int i = 0; i < CmdArgs.Count; ++i)
                        {
                            sb.Append(",");
                            if (i == 2)
                            {
                                sb.Append(Enum.GetName(typeof(GXTexFmt), int.Parse(CmdArgs[i])));
                            }
                            else if (i == 1)
                            {
                                sb.Append(Enum.GetName(typeof(GXZTexOp), int.Parse(CmdArgs[i])));
                            }
                            else
                            {
                                sb.Append(CmdArgs[i]);
                            }
                        }

                        break;
                    #endregion SetZTexture

                    #region SetAlphaCompare
                    // The two comparison functions at positions 1 and 4 share GXCompare, and the
                    // GXAlphaOp at position 3 joins them. Positions 2 and 5, the reference values
                    // between and after them, stay raw.
                    case "SetAlphaCompare":
                        for (int i = 0; i < CmdArgs.Count; ++i)
                        {
                            sb.Append(",");
                            switch (i)
                            {
                                // Comp0
                                case 1:
                                // Comp1
                                case 4:
                                    {
                                        // One lookup serves both labels, so a given integer prints
                                        // the same comparison name whether it is the first or
                                        // second function.
                                        sb.Append(Enum.GetName(typeof(GXCompare), int.Parse(CmdArgs[i])));
                                    }
                                    break;
                                // For example, tokens SetAlphaCompare,a,r0,op,b,r1 convert a, op
                                // and b, and copy r0 and r1 as written.
                                case 3:
                                    {
                                        sb.Append(Enum.GetName(typeof(GXAlphaOp), int.Parse(CmdArgs[i])));
                                    }
                                    break;
                                default:
                                    sb.Append(CmdArgs[i]);
                                    break;
                            }
                        }

                        break;
                    #endregion SetAlphaCompare

                    #region SetBlendMode
                    // Position 1 is the blend mode, positions 2 and 3 are source and destination
                    // factors sharing GXBlendFactor, and position 4 is the GXLogicOp.
                    case "SetBlendMode":
                        for (int i = 0; i < CmdArgs.Count; ++i)
                        {
                            sb.Append(",");
                            switch (i)
                            {
                                case 4:
                                    sb.Append(Enum.GetName(typeof(GXLogicOp), int.Parse(CmdArgs[i])));
                                    break;
                                case 3:
                                    sb.Append(Enum.GetName(typeof(GXBlendFactor), int.Parse(CmdArgs[i])));
                                    break;
                                case 2:
                                    sb.Append(Enum.GetName(typeof(GXBlendFactor), int.Parse(CmdArgs[i])));
                                    break;
                                case 1:
                                    sb.Append(Enum.GetName(typeof(GXBlendMode), int.Parse(CmdArgs[i])));
                                    break;
                                default:
                                    sb.Append(CmdArgs[i]);
                                    break;
                            }
                        }

                        break;
                    #endregion SetBlendMode

                    #region SetCullMode
                    // Only position 1, the cull mode, is converted. Any extra tokens are raw.
                    case "SetCullMode":
                        for (int i = 0; i < CmdArgs.Count; ++i)
                        {
                            sb.Append(",");
                            if (i == 1)
                            {
                                sb.Append(Enum.GetName(typeof(GXCullMode), int.Parse(CmdArgs[i])));
                            }
                            else
                            {
                                sb.Append(CmdArgs[i]);
                            }
                        }

                        break;
                    #endregion SetCullMode

                    #region SetZMode
                    // Positions 1 and 3 are flags named through GXBool, and position 2 is the
                    // depth comparison named through GXCompare.
                    case "SetZMode":
                        for (int i = 0; i < CmdArgs.Count; ++i)
                        {
                            sb.Append(",");
                            switch (i)
                            {
                                // zComp
                                case 2:
                                    {
                                        sb.Append(Enum.GetName(typeof(GXCompare), int.Parse(CmdArgs[i])));
                                    }
                                    break;
                                // enable
                                case 1:
                                // updateEnable
                                case 3:
                                    {
                                        sb.Append(Enum.GetName(typeof(GXBool), int.Parse(CmdArgs[i])));
                                    }
                                    break;
                                default:
                                    sb.Append(CmdArgs[i]);
                                    break;
                            }
                        }

                        break;
                    #endregion SetZMode

                    #region SetArray
                    // Position 1 is named as a GXAttr. The tokens after it are copied as text, so
                    // they need not be integers.
                    case "SetArray":
                        for (int i = 0; i < CmdArgs.Count; ++i)
                        {
                            sb.Append(",");
                            if (i == 1)
                            {
                                sb.Append(Enum.GetName(typeof(GXAttr), int.Parse(CmdArgs[i])));
                            }
                            else
                            {
                                sb.Append(CmdArgs[i]);
                            }
                        }

                        break;
                    #endregion SetArray

                    #region SetChanCtrl
                    // Positions 1 through 7 are all converted: channel, enable flag, ambient and
                    // material sources (both GXColorSrc), light mask, diffuse function and
                    // attenuation function.
                    case "SetChanCtrl":
                        for (int i = 0; i < CmdArgs.Count; ++i)
                        {
                            sb.Append(",");
                            switch (i)
                            {
                                // chan
                                case 1:
                                    {
                                        sb.Append(Enum.GetName(typeof(GXChannelID), int.Parse(CmdArgs[i])));
                                    }
                                    break;
                                // enable
                                case 2:
                                    {
                                        sb.Append(Enum.GetName(typeof(GXBool), int.Parse(CmdArgs[i])));
                                    }
                                    break;
                                // ambSrc
                                case 3:
                                // matSrc
                                case 4:
                                    {
                                        sb.Append(Enum.GetName(typeof(GXColorSrc), int.Parse(CmdArgs[i])));
                                    }
                                    break;
                                // Position 5 is looked up as a single GXLightID member. A value
                                // that is not exactly one defined member, such as a combination of
                                // several, prints as an empty field.
                                case 5:
                                    {
                                        sb.Append(Enum.GetName(typeof(GXLightID), int.Parse(CmdArgs[i])));
                                    }
                                    break;
                                case 6:
                                    {
                                        sb.Append(Enum.GetName(typeof(GXDiffuseFn), int.Parse(CmdArgs[i])));
                                    }
                                    break;
                                case 7:
                                    {
                                        sb.Append(Enum.GetName(typeof(GXAttnFn), int.Parse(CmdArgs[i])));
                                    }
                                    break;
                                default:
                                    sb.Append(CmdArgs[i]);
                                    break;
                            }
                        }

                        break;
                    #endregion SetChanCtrl

                    #region CopyDisp,CopyTex
                    // The two copy commands share one layout in which only position 2, a GXBool,
                    // is converted. Positions 1 and 3 onward are raw.
                    case "CopyDisp":
                    case "CopyTex":
                        for (int i = 0; i < CmdArgs.Count; ++i)
                        {
                            sb.Append(",");
                            if (i == 2)
                            {
                                sb.Append(Enum.GetName(typeof(GXBool), int.Parse(CmdArgs[i])));
                            }
                            else
                            {
                                sb.Append(CmdArgs[i]);
                            }
                        }

                        break;
                    #endregion CopyDisp,CopyTex

                    #region SetChanAmbColor
                    // Only the channel at position 1 is converted. The colour components after it
                    // stay raw.
                    case "SetChanAmbColor":
                        for (int i = 0; i < CmdArgs.Count; ++i)
                        {
                            sb.Append(",");
                            switch (i)
                            {
                                case 1:
                                    sb.Append(Enum.GetName(typeof(GXChannelID), int.Parse(CmdArgs[i])));
                                    break;
                                default:
                                    sb.Append(CmdArgs[i]);
                                    break;
                            }
                        }

                        break;
                    #endregion SetChanAmbColor

                    #region SetTevDirect
                    // Only position 1, the TEV stage, is converted. Other tokens are copied raw.
                    case "SetTevDirect":
                        for (int i = 0; i < CmdArgs.Count; ++i)
                        {
                            sb.Append(",");
                            if (i == 1)
                            {
                                sb.Append(Enum.GetName(typeof(GXTevStageID), int.Parse(CmdArgs[i])));
                            }
                            else
                            {
                                sb.Append(CmdArgs[i]);
                            }
                        }

                        break;
                    #endregion SetTevDirect

                    #region SetTevSwapMode
                    // Position 1 is the stage, and positions 2 and 3 are two swap selections that
                    // both use GXTevSwapSel.
                    case "SetTevSwapMode":
                        for (int i = 0; i < CmdArgs.Count; ++i)
                        {
                            sb.Append(",");
                            switch (i)
                            {
                                // Stage
                                case 1:
                                    {
                                        sb.Append(Enum.GetName(typeof(GXTevStageID), int.Parse(CmdArgs[i])));
                                    }
                                    break;
                                // sel
                                case 2:
                                // sel2
                                case 3:
                                    {
                                        sb.Append(Enum.GetName(typeof(GXTevSwapSel), int.Parse(CmdArgs[i])));
                                    }
                                    break;
                                default:
                                    sb.Append(CmdArgs[i]);
                                    break;
                            }
                        }

                        break;
                    #endregion SetTevSwapMode

                    #region SetTexCopyDst
                    // Position 3 is the GXTexFmt and position 4 a GXBool. Positions 1 and 2 before
                    // them, and anything after 4, are raw.
                    case "SetTexCopyDst":
                        for (int i = 0; i < CmdArgs.Count; ++i)
                        {
                            sb.Append(",");
                            switch (i)
                            {
                                case 3:
                                    {
                                        sb.Append(Enum.GetName(typeof(GXTexFmt), int.Parse(CmdArgs[i])));
                                    }
                                    break;
                                case 4:
                                    {
                                        sb.Append(Enum.GetName(typeof(GXBool), int.Parse(CmdArgs[i])));
                                    }
                                    break;
                                default:
                                    sb.Append(CmdArgs[i]);
                                    break;
                            }
                        }

                        break;
                    #endregion SetTexCopyDst

                    #region SetTexCoordGen
                    // Position 1 is the texture coordinate slot, 2 the generation function and 3
                    // its source. Later tokens, such as a matrix value, stay raw.
                    case "SetTexCoordGen":
                        for (int i = 0; i < CmdArgs.Count; ++i)
                        {
                            sb.Append(",");
                            switch (i)
                            {
                                // texCoord
                                case 1:
                                    {
                                        sb.Append(Enum.GetName(typeof(GXTexCoordID), int.Parse(CmdArgs[i])));
                                    }
                                    break;
                                // func
                                case 2:
                                    {
                                        sb.Append(Enum.GetName(typeof(GXTexGenType), int.Parse(CmdArgs[i])));
                                    }
                                    break;
                                // sourceParam
                                case 3:
                                    {
                                        sb.Append(Enum.GetName(typeof(GXTexGenSrc), int.Parse(CmdArgs[i])));
                                    }
                                    break;
                                default:
                                    sb.Append(CmdArgs[i]);
                                    break;
                            }
                        }

                        break;
                    #endregion SetTexCoordGen

                    #region SetChanMatColor
                    // Same layout as SetChanAmbColor: only position 1 is converted, through
                    // GXChannelID.
                    case "SetChanMatColor":
                        for (int i = 0; i < CmdArgs.Count; ++i)
                        {
                            sb.Append(",");
                            switch (i)
                            {
                                case 1:
                                    sb.Append(Enum.GetName(typeof(GXChannelID), int.Parse(CmdArgs[i])));
                                    break;
                                default:
                                    sb.Append(CmdArgs[i]);
                                    break;
                            }
                        }

                        break;
                    #endregion SetChanMatColor

                    #region SetFog
                    // Only the fog type at position 1 is converted. The numeric range and colour
                    // values after it are copied as written, so they may be decimals.
                    case "SetFog":
                        for (int i = 0; i < CmdArgs.Count; ++i)
                        {
                            sb.Append(",");
                            switch (i)
                            {
                                case 1:
                                    sb.Append(Enum.GetName(typeof(GXFogType), int.Parse(CmdArgs[i])));
                                    break;
                                default:
                                    sb.Append(CmdArgs[i]);
                                    break;
                            }
                        }

                        break;
                    #endregion SetFog

                    #region SetDither
                    // Only position 1 is converted, through GXBool. Any value other than a defined
                    // member prints as an empty field.
                    case "SetDither":
                        for (int i = 0; i < CmdArgs.Count; ++i)
                        {
                            sb.Append(",");
                            switch (i)
                            {
                                case 1:
                                    sb.Append(Enum.GetName(typeof(GXBool), int.Parse(CmdArgs[i])));
                                    break;
                                default:
                                    sb.Append(CmdArgs[i]);
                                    break;
                            }
                        }

                        break;
                    #endregion SetDither

                    #region SetPixelFmt
                    // Position 1 is the GXPixelFmt and position 2 the GXZFmt16. Anything after is
                    // raw.
                    case "SetPixelFmt":
                        for (int i = 0; i < CmdArgs.Count; ++i)
                        {
                            sb.Append(",");
                            switch (i)
                            {
                                case 1:
                                    sb.Append(Enum.GetName(typeof(GXPixelFmt), int.Parse(CmdArgs[i])));
                                    break;
                                case 2:
                                    sb.Append(Enum.GetName(typeof(GXZFmt16), int.Parse(CmdArgs[i])));
                                    break;
                                default:
                                    sb.Append(CmdArgs[i]);
                                    break;
                            }
                        }

                        break;
                    #endregion SetPixelFmt

                    #region SetFogRangeAdj
                    // Same shape as SetDither: only position 1, a GXBool, is converted.
                    case "SetFogRangeAdj":
                        for (int i = 0; i < CmdArgs.Count; ++i)
                        {
                            sb.Append(",");
                            switch (i)
                            {
                                case 1:
                                    sb.Append(Enum.GetName(typeof(GXBool), int.Parse(CmdArgs[i])));
                                    break;
                                default:
                                    sb.Append(CmdArgs[i]);
                                    break;
                            }
                        }

                        break;
                    #endregion SetFogRangeAdj

                    #region SetCurrentMtx
                    // Position 1 is named through GXPosNrmMtx, the same enum the position and
                    // normal matrix loads use at position 13.
                    case "SetCurrentMtx":
                        for (int i = 0; i < CmdArgs.Count; ++i)
                        {
                            sb.Append(",");
                            switch (i)
                            {
                                case 1:
                                    sb.Append(Enum.GetName(typeof(GXPosNrmMtx), int.Parse(CmdArgs[i])));
                                    break;
                                default:
                                    sb.Append(CmdArgs[i]);
                                    break;
                            }
                        }

                        break;
                    #endregion SetCurrentMtx

                    #region SetCopyFilter
                    // Picks one of two layouts by whether token 2 is exactly the text NULL. The
                    // comparison is ordinal and case-sensitive, and it runs before the loop, so
                    // this command needs at least three tokens.
                    case "SetCopyFilter":
                        // In the NULL form, flags sit at positions 1 and 3. Token 2 is the literal
                        // NULL and is copied as text, which is why this branch never parses it.
                        if (CmdArgs[2] == "NULL")
                        {
                            for (int i = 0; i < CmdArgs.Count; ++i)
                            {
                                sb.Append(",");
                                switch (i)
                                {
                                    case 1:
                                        sb.Append(Enum.GetName(typeof(GXBool), int.Parse(CmdArgs[i])));
                                        break;
                                    case 3:
                                        sb.Append(Enum.GetName(typeof(GXBool), int.Parse(CmdArgs[i])));
                                        break;
                                    default:
                                        sb.Append(CmdArgs[i]);
                                        break;
                                }
                            }
                        }
                        else
                        {
                            // In the other form, flags sit at positions 1 and 26. Positions 2 to
                            // 25 (twenty-four tokens) are copied raw, and position 3 is no longer
                            // treated as a flag.
                            for (int i = 0; i < CmdArgs.Count; ++i)
                            {
                                sb.Append(",");
                                switch (i)
                                {
                                    case 1:
                                        sb.Append(Enum.GetName(typeof(GXBool), int.Parse(CmdArgs[i])));
                                        break;
                                    // Index 26 is reached only if the list has at least
                                    // twenty-seven tokens. A shorter list converts only position
                                    // 1.
                                    case 26:
                                        sb.Append(Enum.GetName(typeof(GXBool), int.Parse(CmdArgs[i])));
                                        break;
                                    default:
                                        sb.Append(CmdArgs[i]);
                                        break;
                                }
                            }
                        }
                        break;
                    #endregion SetCopyFilter

                    #region SetZCompLoc,SetColorUpdate,SetAlphaUpdate
                    // These three print position 1 as FALSE or TRUE worked out here rather than
                    // through GXBool. Any non-zero value, for example 2 or -1, still reads TRUE
                    // instead of becoming an empty field.
                    case "SetZCompLoc":
                    case "SetColorUpdate":
                    case "SetAlphaUpdate":
                        {
                            for (int i = 0; i < CmdArgs.Count; ++i)
                            {
                                // The comma for position 1 is part of the literal appended below,
                                // so every token still gets exactly one comma.
                                if (i == 1)
                                {
                                    // int.Parse still runs on position 1, so a non-integer token
                                    // there throws even though only zero versus non-zero matters.
                                    if (int.Parse(CmdArgs[i]) == 0)
                                    {
                                        sb.Append(",FALSE");
                                    }
                                    else
                                    {
                                        sb.Append(",TRUE");
                                    }
                                }
                                else
                                {
                                    // Token 0 and any tokens after position 1 take this branch and
                                    // are copied verbatim.
                                    sb.Append(",");
                                    sb.Append(CmdArgs[i]);
                                }
                            }

                            // This break sits inside the braces but still ends the outer switch
                            // case. The braces only scope the block.
                            break;
                        }
                    #endregion SetZCompLoc,SetColorUpdate,SetAlphaUpdate

                    // Command names with no case keep all their tokens raw.
                    default:
                        // The marker follows "Command" with a leading space and no comma. For
                        // example, tokens Foo,1 give "Command NOT DEFINED!,Foo,1".
                        sb.Append(" NOT DEFINED!");
                        foreach (string arg in CmdArgs)
                        {
                            sb.Append(",");
                            sb.Append(arg);
                        }
                        break;
                }

                // Every path through the switch appends to the same builder, so the result always
                // starts with "Command".
                return sb.ToString();
            }
        }

        /// <summary>
        /// Gives the same colour for every command this class formats, whatever its name or
        /// arguments.
        /// </summary>
        public override System.Windows.Media.SolidColorBrush CmdColour
        {
            get
            {
                // Each read creates a new brush object, so two reads never return the same
                // instance, even though the colour is identical.
                return new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Colors.Blue);
            }
        }
    }
}
