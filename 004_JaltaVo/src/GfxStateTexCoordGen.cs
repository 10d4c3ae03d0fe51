/*
 * Stores the texture coordinate generation settings for eight destination coordinates and lists
 * them as text. SetTexCoordGen writes the function, source and matrix for one coordinate, and the
 * constructor runs Initialize, which resets them all and NumTexGens to -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace JaltaVo
{
    // Handles TexCoordGen Wii State
    public class GfxStateTexCoordGen : GfxStateBase
    {
        /// <summary>
        /// SetTexCoordGen indexes by dst_coord without checking it, so any value outside 0 to 7
        /// throws IndexOutOfRangeException.
        /// </summary>
        const int MaxTexCoords = 8;

        public struct _Coord
        {            
            public int func;                // func
            public int src_param;           // func
            public int mtx;                 // func            
        }

        // TexCoord Function
        public int NumTexGens;              // bp_gentexs

        _Coord[] Coord = new _Coord[MaxTexCoords];

        // Constructor for class to create default data
        public GfxStateTexCoordGen()
        {
            Initialize();
        }

        /// <summary>
        /// All three fields are replaced together, so a later call for the same dst_coord
        /// overwrites the earlier one completely.
        /// </summary>
        public void SetTexCoordGen(int dst_coord, int func, int src_param, int mtx)
        {
            this.Coord[dst_coord].func = func;
            this.Coord[dst_coord].src_param = src_param;
            this.Coord[dst_coord].mtx = mtx;
        }

        public override string TVName
        {
            get { return GenName("TexCoordGen"); }
        }

        // Override TV data to list the texture coordinate generators
        public override List<string> TVData
        {
            get
            {
                StringBuilder sb = new StringBuilder(4096);
                List<string> stl = new List<string>();
                stl.Add("NumTexGens = " + this.NumTexGens.ToString());

                // All eight coordinates are printed whatever NumTexGens holds, each labelled with
                // the GXTexCoordID member whose value is its index. An unset -1 field prints as an
                // empty name unless its enum has a member with that value.
                for (int i = 0; i < MaxTexCoords; i++)
                {
                    sb.Remove(0, sb.Length);
                    sb.Append("Coord " + Enum.GetName(typeof(GXTexCoordID), i));
                    sb.Append(" func = " + Enum.GetName(typeof(GXTexGenType), this.Coord[i].func));
                    sb.Append(" src_param = " + Enum.GetName(typeof(GXTexGenSrc), this.Coord[i].src_param));
                    sb.Append(" mtx = " + Enum.GetName(typeof(GXTexMtx), this.Coord[i].mtx));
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
            NumTexGens = -1;
            for (int i = 0; i < MaxTexCoords; i++)
            {
                this.Coord[i].func = -1;
                this.Coord[i].src_param = -1;
                this.Coord[i].mtx = -1;
            }
        }
    }
}
