/*
 * Keeps texture environment state for sixteen stages: stage order, colour and alpha combiner
 * inputs and operations, swap selections and constant-colour selection. Alongside these it holds
 * four colour registers, four constant-colour registers, four swap tables, and scalar z-texture
 * and alpha-compare fields. Each setter writes straight into the array slot given by its stage or
 * id argument, with no range check, so an index outside the array throws IndexOutOfRangeException.
 * Each per-stage setter touches only its own group of fields, so a stage can be partly set while
 * its other fields are still -1. The constructor runs Initialize, which resets everything to -1,
 * and TVData lists the scalar fields first, then the stages, the registers and the swap tables.
 */
using System;
using Swizzler;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace JaltaVo
{
    // Handles Texture Environment Wii State
    public class GfxStateTEV : GfxStateBase
    {
        const int MaxColour = 4;        // Colour is Colour + Alpha combined
        const int MaxKColour = 4;

        /// <summary>
        /// Every per-stage setter indexes TEVData with its stage argument, so stage must be 0 to
        /// 15.
        /// </summary>
        const int MaxTevStage = 16;
        /// <summary>
        /// Each group of fields is written by exactly one setter: TevOrder, TevColorIn, TevColorOp,
        /// TevAlphaIn, TevAlphaOp, SetTevSwapMode or SetTEVKColourSel.
        /// </summary>
        public struct TEVStage
        {
            /// <summary>
            /// SetTevIndirect sets this to 1 and SetTevDirect to 0; -1 after Initialize means
            /// neither was called, and TVData names the value through GXBool.
            /// </summary>
            public int Indirect;
            // Current TevInfo
            public int coord, map, colour; // TevOrder - 0x2000	[c_chan]

            // Colour
            public int ca, cb, cc, cd;  // TevColorIn  - 0x1000	[c_in]
            public int cop, cbias, cscale, cclamp, coutreg;   // TevColorOp  - 0x5000	[c_func]

            // Alpha
            public int aa, ab, ac, ad;  // TevAlphaIn  - 0x1000	[a_in]
            public int aop, abias, ascale, aclamp, aoutreg;   // TevAlphaOp  - 0x5000	[a_func]

            // Tev Swap Mode                        
            public int rassel, texsel;     // TevSwapMode - 0x1008 [sela, selb, selc, seld]

            // Constant Colour Mode
            public int sel;
        }

        /// <summary>
        /// SetTevSwapModeTable indexes these four tables by its id argument, and TVData prints them
        /// under GXTevSwapSel names.
        /// </summary>
        const int MaxTevSwaps = 4;

        /// <summary>
        /// Each field holds a value that TVData names through GXTevColorChan.
        /// </summary>
        public struct TEVSwapTable
        {
            public int red;
            public int green;
            public int blue;
            public int alpha;
        }

        /// <summary>
        /// No setters exist for these scalar fields, so they are assigned directly; NumTevStages
        /// does not limit how many stages TVData prints.
        /// </summary>
        public int NumTevStages;
        public int ZTextureOp;
        public int ZTextureFmt;
        public int ZTextureBias;
        public int AlphaCompareComp0;
        public int AlphaCompareRef0;
        public int AlphaCompareOp;
        public int AlphaCompareComp1;
        public int AlphaCompareRef1;

        /// <summary>
        /// Register values are stored as packed ints, and TVData prints them in hex.
        /// </summary>
        int[] TEVColour = new int[MaxColour];
        int[] TEVKColour = new int[MaxKColour];

        // TEV Structure Data
        // Store Wii State Information from gxcalls.
        TEVStage[] TEVData = new TEVStage[MaxTevStage];                              

        // TevSwapTablesRGB
        TEVSwapTable[] TEVSwapData = new TEVSwapTable[MaxTevSwaps];

        // Constructor for class to create default data
        public GfxStateTEV()
        {
            Initialize();
        }

        /// <summary>
        /// Sets only the order fields of the stage; its combiner inputs and operations are left
        /// untouched.
        /// </summary>
        public void TevOrder(int stage, int coord, int map, int colour)
        {
            this.TEVData[stage].coord = coord;
            this.TEVData[stage].map = map;
            this.TEVData[stage].colour = colour;
        }

        public void TevColorIn(int stage, int a, int b, int c, int d)
        {
            this.TEVData[stage].ca = a;
            this.TEVData[stage].cb = b;
            this.TEVData[stage].cc = c;
            this.TEVData[stage].cd = d;            
        }
        /// <summary>
        /// Stores the five colour-combiner settings for one stage; TevAlphaOp below writes the
        /// matching a-prefixed fields.
        /// </summary>
        public void TevColorOp(int stage, int op, int bias, int scale, int clamp, int outreg)
        {
            this.TEVData[stage].cop = op;
            this.TEVData[stage].cbias = bias;
            this.TEVData[stage].cscale = scale;
            this.TEVData[stage].cclamp = clamp;
            this.TEVData[stage].coutreg = outreg;

        }
        public void TevAlphaIn(int stage, int a, int b, int c, int d)
        {
            this.TEVData[stage].aa = a;
            this.TEVData[stage].ab = b;
            this.TEVData[stage].ac = c;
            this.TEVData[stage].ad = d;
        }

        public void TevAlphaOp(int stage, int op, int bias, int scale, int clamp, int outreg)
        {
            this.TEVData[stage].aop = op;
            this.TEVData[stage].abias = bias;
            this.TEVData[stage].ascale = scale;
            this.TEVData[stage].aclamp = clamp;
            this.TEVData[stage].aoutreg = outreg;
        }

        public void SetTevSwapMode(int stage, int rassel, int texsel)
        {
            this.TEVData[stage].rassel = rassel;
            this.TEVData[stage].texsel = texsel;
        }

        /// <summary>
        /// id indexes the four colour registers directly, so it must be 0 to 3.
        /// </summary>
        public void SetTEVColour(int id, int colour)
        {
            this.TEVColour[id] = colour;
        }

        /// <summary>
        /// Constant colours live in their own array, so SetTEVKColour(0, ...) and SetTEVColour(0,
        /// ...) never overwrite each other.
        /// </summary>
        public void SetTEVKColour(int id, int colour)
        {
            this.TEVKColour[id] = colour;
        }

        /// <summary>
        /// Stores the per-stage constant-colour selection, which TVData names through
        /// GXTevKColorSel.
        /// </summary>
        public void SetTEVKColourSel(int stage, int sel)
        {
            this.TEVData[stage].sel = sel;            
        }
        /// <summary>
        /// Only the Indirect flag changes; every other field of the stage keeps its value.
        /// </summary>
        public void SetTevDirect(int stage)
        {
            this.TEVData[stage].Indirect = 0;
        }

        public void SetTevIndirect(int stage)
        {
            this.TEVData[stage].Indirect = 1;
        }

        /// <summary>
        /// Replaces all four channel entries of table id in one call.
        /// </summary>
        public void SetTevSwapModeTable(int id, int red, int green, int blue, int alpha)
        {
            TEVSwapData[id].red = red;
            TEVSwapData[id].green = green;
            TEVSwapData[id].blue = blue;
            TEVSwapData[id].alpha = alpha;
        }


        public override string TVName
        {
            get { return GenName("TEV"); }
        }

        // Override TV data to list the texture environment state
        public override List<string> TVData
        {
            get
            {
                // One builder is emptied and reused for every stage, register and swap-table line.
                StringBuilder sb = new StringBuilder(4096);
                List<string> stl = new List<string>();
                stl.Add("NumTevStages = " + this.NumTevStages.ToString());
                stl.Add("ZTextureOp = " + Enum.GetName(typeof(GXZTexOp), this.ZTextureOp));
                stl.Add("ZTextureFmt = " + Enum.GetName(typeof(GXTexFmt), this.ZTextureFmt));
                stl.Add("ZTextureBias = " + this.ZTextureBias.ToString());
                stl.Add("AlphaCompareComp0 = " + Enum.GetName(typeof(GXCompare), this.AlphaCompareComp0));
                stl.Add("AlphaCompareRef0 = " + this.AlphaCompareRef0.ToString());
                stl.Add("AlphaCompareOp = " + Enum.GetName(typeof(GXAlphaOp), this.AlphaCompareOp));
                stl.Add("AlphaCompareComp1 = " + Enum.GetName(typeof(GXCompare), this.AlphaCompareComp1));
                stl.Add("AlphaCompareRef1 = " + this.AlphaCompareRef1.ToString());

                // All sixteen stages are printed, even beyond NumTevStages. For an unset -1 field,
                // Enum.GetName returns null when the enum has no member with that value, so it
                // prints as an empty name.
                for (int i = 0; i < MaxTevStage; i++)
                {
                    sb.Remove(0, sb.Length);
                    sb.Append("TEV " + i.ToString() + " ");
                    sb.Append(" Indirect = " + Enum.GetName(typeof(GXBool), this.TEVData[i].Indirect));
                    sb.Append(" Coord = " + Enum.GetName(typeof(GXTexCoordID), this.TEVData[i].coord));
                    sb.Append(" Map = " + Enum.GetName(typeof(GXTexMapID), this.TEVData[i].map));
                    sb.Append(" Colour = " + Enum.GetName(typeof(GXChannelID), this.TEVData[i].colour));

                    sb.Append(" ca = " + Enum.GetName(typeof(GXTevColorArg), this.TEVData[i].ca));
                    sb.Append(" cb = " + Enum.GetName(typeof(GXTevColorArg), this.TEVData[i].cb));
                    sb.Append(" cc = " + Enum.GetName(typeof(GXTevColorArg), this.TEVData[i].cc));
                    sb.Append(" cd = " + Enum.GetName(typeof(GXTevColorArg), this.TEVData[i].cd));
                    sb.Append(" cop = " + Enum.GetName(typeof(GXTevOp), this.TEVData[i].cop));
                    sb.Append(" cbias = " + Enum.GetName(typeof(GXTevBias), this.TEVData[i].cbias));
                    sb.Append(" cscale = " + Enum.GetName(typeof(GXTevScale), this.TEVData[i].cscale));
                    sb.Append(" cclamp = " + Enum.GetName(typeof(GXBool), this.TEVData[i].cclamp));
                    sb.Append(" coutreg = " + Enum.GetName(typeof(GXTevRegID), this.TEVData[i].coutreg));

                    sb.Append(" aa = " + Enum.GetName(typeof(GXTevAlphaArg), this.TEVData[i].aa));
                    sb.Append(" ab = " + Enum.GetName(typeof(GXTevAlphaArg), this.TEVData[i].ab));
                    sb.Append(" ac = " + Enum.GetName(typeof(GXTevAlphaArg), this.TEVData[i].ac));
                    sb.Append(" ad = " + Enum.GetName(typeof(GXTevAlphaArg), this.TEVData[i].ad));
                    sb.Append(" aop = " + Enum.GetName(typeof(GXTevOp), this.TEVData[i].aop));
                    sb.Append(" abias = " + Enum.GetName(typeof(GXTevBias), this.TEVData[i].abias));
                    sb.Append(" ascale = " + Enum.GetName(typeof(GXTevScale), this.TEVData[i].ascale));
                    sb.Append(" aclamp = " + Enum.GetName(typeof(GXBool), this.TEVData[i].aclamp));
                    sb.Append(" aoutreg = " + Enum.GetName(typeof(GXTevRegID), this.TEVData[i].aoutreg));

                    sb.Append(" ras_sel = " + Enum.GetName(typeof(GXTevSwapSel), this.TEVData[i].rassel));
                    sb.Append(" tex_sel = " + Enum.GetName(typeof(GXTevSwapSel), this.TEVData[i].texsel));
                    
                    sb.Append(" sel = " + Enum.GetName(typeof(GXTevKColorSel), this.TEVData[i].sel));
                    
                    stl.Add(sb.ToString());
                }

                for (int i = 0; i < MaxColour; i++)
                {
                    sb.Remove(0, sb.Length);
                    // The register is labelled with the GXTevRegID member whose value equals its
                    // array index.
                    sb.Append("TEV Reg " + Enum.GetName(typeof(GXTevRegID), i));
                    // Hex formatting of a negative int shows its two's-complement bits, so an
                    // unset -1 register prints as 0xffffffff.
                    sb.AppendFormat(" = 0x{0:x}", this.TEVColour[i]);
                    stl.Add(sb.ToString());
                }

                for (int i = 0; i < MaxKColour; i++)
                {
                    sb.Remove(0, sb.Length);
                    // Constant registers are labelled through GXTevKColorID by index, and use the
                    // same hex formatting as the colour registers.
                    sb.Append("TEV Reg " + Enum.GetName(typeof(GXTevKColorID), i));
                    sb.AppendFormat(" = 0x{0:x}", this.TEVKColour[i]);
                    stl.Add(sb.ToString());
                }

                for (int i = 0; i < MaxTevSwaps; i++)
                {
                    sb.Remove(0, sb.Length);
                    // Produces one tab-separated line per table, with the table named through
                    // GXTevSwapSel and each channel through GXTevColorChan.
                    sb.AppendFormat("TEVSwap {0}: red = {1}\tgreen = {2}\tblue = {3}\talpha = {4}", Enum.GetName(typeof(GXTevSwapSel), i), Enum.GetName(typeof(GXTevColorChan), TEVSwapData[i].red), Enum.GetName(typeof(GXTevColorChan), TEVSwapData[i].green), Enum.GetName(typeof(GXTevColorChan), TEVSwapData[i].blue), Enum.GetName(typeof(GXTevColorChan), TEVSwapData[i].alpha));
                    stl.Add(sb.ToString());
                }

                return stl;
            }
        }

        public override bool TVShow
        {
            get { return true; }
        }

        // Init a class back to default
        public void Initialize()
        {
            // Every scalar, stage field, register and swap entry below is set to -1, which TVData
            // shows either as an empty enum name or as ffffffff in hex.
            NumTevStages = -1;
            ZTextureOp = -1;
            ZTextureFmt = -1;
            ZTextureBias = -1;
            AlphaCompareComp0 = -1;
            AlphaCompareRef0 = -1;
            AlphaCompareOp = -1;
            AlphaCompareComp1 = -1;
            AlphaCompareRef1 = -1;

            for (int i = 0; i < MaxTevStage; i++)
            {
                this.TEVData[i].Indirect = -1;
                this.TEVData[i].coord = -1;
                this.TEVData[i].map = -1;
                this.TEVData[i].colour = -1;
                this.TEVData[i].aa = -1;
                this.TEVData[i].ab = -1;
                this.TEVData[i].ac = -1;
                this.TEVData[i].ad = -1;
                this.TEVData[i].aop = -1;
                this.TEVData[i].abias = -1;
                this.TEVData[i].ascale = -1;
                this.TEVData[i].aclamp = -1;
                this.TEVData[i].aoutreg = -1;
                this.TEVData[i].ca = -1;
                this.TEVData[i].cb = -1;
                this.TEVData[i].cc = -1;
                this.TEVData[i].cd = -1;
                this.TEVData[i].cop = -1;
                this.TEVData[i].cbias = -1;
                this.TEVData[i].cscale = -1;
                this.TEVData[i].cclamp = -1;
                this.TEVData[i].coutreg = -1;
                this.TEVData[i].rassel = -1;
                this.TEVData[i].texsel = -1;
                this.TEVData[i].sel = -1;
            }

            for (int i = 0; i < MaxColour; i++)
            {
                TEVColour[i] = -1;
            }

            for (int i = 0; i < MaxKColour; i++)
            {
                TEVKColour[i] = -1;
            }

            for (int i = 0; i < MaxTevSwaps; i++)
            {
                TEVSwapData[i].red = -1;
                TEVSwapData[i].green = -1;
                TEVSwapData[i].blue = -1;
                TEVSwapData[i].alpha = -1;
            }
        }
    }
}
