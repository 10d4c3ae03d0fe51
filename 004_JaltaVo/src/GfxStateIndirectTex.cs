/*
 * Records indirect texturing state: three indirect matrices with a scale exponent each, four
 * indirect stages that each pair a texcoord and texmap with s and t scales, and the indirect
 * settings of sixteen TEV stages. Each setter writes straight into a fixed-size array slot chosen
 * by the id or stage passed in, with no range check, so an index outside the array throws
 * IndexOutOfRangeException. The constructor runs Initialize, which fills every value with -1.
 * TVData then walks the three arrays in a fixed order and produces one text line per matrix, per
 * indirect stage and per TEV stage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace JaltaVo
{
    // Handles Indirect Stage for Draw State
    public class GfxStateIndirectTex : GfxStateBase
    {
        /// <summary>
        /// Each of the three matrices is one row of IndTexMtxData, holding six coefficients.
        /// </summary>
        const int NumIndTexMtx = 3;
        const int IndTexMtxSize = 6;

        // Indirect Texture Matrix
        public int NumIndStages;

        // Indirect Texture Matrix Data
        float[,] IndTexMtxData = new float[NumIndTexMtx, IndTexMtxSize];

        // Exponent to the power of 2.
        // Matrix multiply data by 2^indtexmtx_beta to get scale value
        int[] IndTexMtxScaleData = new int[NumIndTexMtx];

        // Indirect Texture Coordinate/Indirect Map Data
        // Maximum of 4 stages (Wii Limit)
        const int MaxIndTexStage = 4;
        /// <summary>
        /// Each entry is filled in two independent halves, by SetIndTexOrder and by
        /// SetIndTexCoordScale, so one half can still be -1 while the other is set.
        /// </summary>
        public struct IndStage
        {
            // IndOrder
            public int texcoord, texmap;                    // texcoscales,texcoord,indtevstage define,texmap

            // indtexcoords
            public int scales, scalet;
        }
        /// <summary>
        /// The setters index this array directly by their stage argument, so stage must be 0 to 3.
        /// </summary>
        IndStage[] IndStageData = new IndStage[MaxIndTexStage];
               
        // Texture Environment on IndirectTextureCoord/IndirectTextureMap, to clamp/wrap and colour
        // Matches to TEVSTAGE_MAX
        const int MaxTevStage = 16;

        // 16, from texenv.h struct TexEnvcfg_s
        public struct TEVStage
        {
            /// <summary>
            /// SetTevIndirect sets this to GX_TRUE and SetTevDirect to GX_FALSE; -1 after
            /// Initialize means neither has been called for that stage.
            /// </summary>
            public int Indirect;
            public int indstage;                            // indtevstage

            // TevIndirect
            public int format;                              // format
            public int biassel;                             // bias_sel. biases/enabled              
            public int matrixsel;                           // gxtexenv.indmtx
            public int wraps, wrapt;                        // indwrap
            public int addprev;                             // tevmask.tevbias
            public int utclod;                              // tevmask.tevseltex
            public int alphasel;                            // indsel select Indirect Texture Coord
        }

        // TEV Structure Data
        // Store Wii State Information from gxcalls.
        TEVStage[] TEVData = new TEVStage[MaxTevStage];

        // Constructor for class to create default data
        public GfxStateIndirectTex()
        {
            Initialize();
        }

        /// <summary>
        /// id is shifted down by one, so id 1 writes row 0 and id 3 writes row 2, while id 0 would
        /// index row -1 and throw. index picks the coefficient, 0 to 5.
        /// </summary>
        public void IndTexMtx(int id, int index, float data)
        {
            // id is GXIndTexMtxID
            id -= 1;

            this.IndTexMtxData[id, index] = data;
        }

        /// <summary>
        /// Uses the same id - 1 shift as IndTexMtx, so the scale lands on the row of the matrix it
        /// belongs to, and TVData prints it on that matrix's line.
        /// </summary>
        public void IndTexMtxScale(int id, int data)
        {
            // id is GXIndTexMtxID
            id -= 1;

            this.IndTexMtxScaleData[id] = data;
        }

        /// <summary>
        /// Sets only the texcoord and texmap half of the entry; scales set earlier by
        /// SetIndTexCoordScale keep their values.
        /// </summary>
        public void SetIndTexOrder(int stage, int texcoord, int texmap)
        {
            this.IndStageData[stage].texcoord = texcoord;
            this.IndStageData[stage].texmap = texmap;
        }

        public void SetIndTexCoordScale(int stage, int scales, int scalet)
        {
            this.IndStageData[stage].scales = scales;
            this.IndStageData[stage].scalet = scalet;
        }

        /// <summary>
        /// Marks the stage indirect and copies all nine parameters in one call, replacing any
        /// earlier values for that stage.
        /// </summary>
        public void SetTevIndirect(int stage, int indstage, int format, int biassel, int matrixsel, int wraps, int wrapt, int addprev, int utclod, int alphasel)
        {
            this.TEVData[stage].Indirect = (int)GXBool.GX_TRUE;
            this.TEVData[stage].indstage = indstage;
            this.TEVData[stage].format = format;
            this.TEVData[stage].biassel = biassel;
            this.TEVData[stage].matrixsel = matrixsel;
            this.TEVData[stage].wraps = wraps;
            this.TEVData[stage].wrapt = wrapt;
            this.TEVData[stage].addprev = addprev;
            this.TEVData[stage].utclod = utclod;
            this.TEVData[stage].alphasel = alphasel;            
        }

        /// <summary>
        /// Only the Indirect flag changes; the other indirect parameters keep their old values, and
        /// TVData still prints them.
        /// </summary>
        public void SetTevDirect(int stage)
        {
            this.TEVData[stage].Indirect = (int)GXBool.GX_FALSE;
        }

        public override string TVName
        {
            get { return GenName("IndirectTex"); }
        }

        // Override TV data to list the indirect texture state
        public override List<string> TVData
        {
            get
            {
                // One builder is reused for every line and emptied with Remove before each one, so
                // its buffer is allocated only once per read.
                StringBuilder sb = new StringBuilder(4096);
                List<string> stl = new List<string>();
                stl.Add("NumIndStages = " + this.NumIndStages.ToString());

                for (int x = 0; x < NumIndTexMtx; x++)
                {
                    sb.Remove(0, sb.Length);
                    // x + 1 undoes the id - 1 shift in IndTexMtx, so row 0 prints under the
                    // GXIndTexMtxID member whose value is 1.
                    sb.Append(Enum.GetName(typeof(GXIndTexMtxID), x + 1) + " = ");
                    for (int y = 0; y < IndTexMtxSize; y++)
                    {
                        sb.Append(IndTexMtxData[x, y].ToString());
                        // The separator goes only between coefficients, giving "a, b, c, d, e, f"
                        // with no trailing comma.
                        if (y != IndTexMtxSize - 1)
                        {
                            sb.Append(", ");
                        }
                    }
                    sb.Append(" Scale = " + IndTexMtxScaleData[x].ToString());
                    stl.Add(sb.ToString());                    
                }

                for (int i = 0; i < MaxIndTexStage; i++)
                {
                    sb.Remove(0, sb.Length);
                    // Stage names come from GXIndTexStageID by plain index, without the +1 shift
                    // used for the matrix rows.
                    sb.Append(Enum.GetName(typeof(GXIndTexStageID), i) + " ");
                    sb.Append("texcoord = " + Enum.GetName(typeof(GXTexCoordID), this.IndStageData[i].texcoord) + " ");
                    sb.Append("texmap = " + Enum.GetName(typeof(GXTexMapID), this.IndStageData[i].texmap) + " ");
                    sb.Append("scale s = " + Enum.GetName(typeof(GXIndTexScale), this.IndStageData[i].scales) + " ");
                    sb.Append("scale t = " + Enum.GetName(typeof(GXIndTexScale), this.IndStageData[i].scalet) + " ");                    
                    stl.Add(sb.ToString());
                }

                // All sixteen TEV stages are listed, including ones never set; their -1 fields
                // make Enum.GetName return null unless an enum has a member with that value, so
                // they print as empty names.
                for (int i = 0; i < MaxTevStage; i++)
                {
                    sb.Remove(0, sb.Length);
                    sb.Append("TEV " + i.ToString() + " ");
                    sb.Append(" Indirect = " + Enum.GetName(typeof(GXBool), this.TEVData[i].Indirect));
                    sb.Append(" indstage = " + Enum.GetName(typeof(GXIndTexStageID), this.TEVData[i].indstage));
                    sb.Append(" format = " + Enum.GetName(typeof(GXIndTexFormat), this.TEVData[i].format));                    
                    sb.Append(" biassel = " + Enum.GetName(typeof(GXIndTexBiasSel), this.TEVData[i].biassel));
                    // matrixsel is named through GXIndTexMtxID as stored, without the +1 applied
                    // to the matrix rows above.
                    sb.Append(" matrixsel = " + Enum.GetName(typeof(GXIndTexMtxID), this.TEVData[i].matrixsel));
                    sb.Append(" wraps = " + Enum.GetName(typeof(GXIndTexWrap), this.TEVData[i].wraps));
                    sb.Append(" wrapt = " + Enum.GetName(typeof(GXIndTexWrap), this.TEVData[i].wrapt));
                    sb.Append(" addprev = " + Enum.GetName(typeof(GXBool), this.TEVData[i].addprev));
                    sb.Append(" utclod = " + Enum.GetName(typeof(GXBool), this.TEVData[i].utclod));
                    sb.Append(" alphasel = " + Enum.GetName(typeof(GXIndTexAlphaSel), this.TEVData[i].alphasel));                    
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
            // No method in this class assigns NumIndStages, so apart from this reset it is set
            // only through the public field.
            NumIndStages = -1;

            for (int x = 0; x < NumIndTexMtx; x++)
            {
                for (int y = 0; y < IndTexMtxSize; y++)
                {
                    IndTexMtxData[x, y] = -1;
                }
                this.IndTexMtxScaleData[x] = -1;
            }

            for (int i = 0; i < MaxIndTexStage; i++)
            {
                this.IndStageData[i].texcoord = -1;
                this.IndStageData[i].texmap = -1;
                this.IndStageData[i].scales = -1;
                this.IndStageData[i].scalet = -1;
            }

            for (int i = 0; i < MaxTevStage; i++)
            {
                this.TEVData[i].Indirect = -1;
                this.TEVData[i].indstage = -1;
                this.TEVData[i].format = -1;
                this.TEVData[i].biassel = -1;
                this.TEVData[i].matrixsel = -1;
                this.TEVData[i].wraps = -1;
                this.TEVData[i].wrapt = -1;
                this.TEVData[i].addprev = -1;
                this.TEVData[i].utclod = -1;
                this.TEVData[i].alphasel = -1;
            }
        }
    }
}
