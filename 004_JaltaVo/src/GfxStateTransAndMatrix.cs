/*
 * Records viewport, projection and matrix-memory state and lists it as text. Position and normal
 * matrices are kept in ten rows each, addressed by a matrix id divided by 3, and texture matrices
 * in ten rows addressed by (id - 30) / 3. The viewport fields, ProjectionType and CurrentMtx are
 * public and set directly, while the matrix arrays are written one element at a time through the
 * setter methods. The constructor runs Initialize, which sets the scalar fields to -1 but clears
 * the matrix arrays to 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EDLClassLib;

namespace JaltaVo
{
    // Transformation and Matrix state
    public class GfxStateTransAndMatrix : GfxStateBase
    {
        // First texture matrix id in transform memory
        const int TexMtx0 = 30;

        // Viewport        
        public float ViewportX;
        public float ViewportY;
        public float ViewportW;
        public float ViewportH;
        public float ViewportNear;
        public float ViewportFar;

        public int ProjectionType;          // projtype

        /// <summary>
        /// ProjectionMtx writes these sixteen values one index at a time, and TVData prints them in
        /// index order.
        /// </summary>
        private float[] ProjectionMtxData = new float[16];      

        public int CurrentMtx;
        /// <summary>
        /// Rows are reached by id / 3, so ids 0, 3, ..., 27 map to rows 0 to 9; each row holds
        /// twelve floats.
        /// </summary>
        private float[,] PosMtxData = new float[10,12];
        /// <summary>
        /// Uses the same id / 3 row mapping as the position matrices, but each row holds nine
        /// floats.
        /// </summary>
        private float[,] NrmMtxData = new float[10,9];
        private float[,] TexMtxData = new float[10,12];

        // Constructor for class to create default data
        public GfxStateTransAndMatrix()
        {
            Initialize();
        }

        public void ProjectionMtx(int n, float value)
        {
            this.ProjectionMtxData[n] = value;
        }

        /// <summary>
        /// Integer division maps the id to a row, so ids 1 and 2 also land in row 0, and any id of
        /// 30 or more gives row 10 or higher and throws.
        /// </summary>
        public void PosMtx(int id, int n, float value)
        {
            this.PosMtxData[id / 3, n] = value;
        }

        public void NrmMtx(int id, int n, float value)
        {
            this.NrmMtxData[id / 3, n] = value;
        }

        public void TexMtx2x4(int id, int n, float value) 
        {
             // Texture ids start at TexMtx0, so id 30 writes row 0 and id 57 writes row 9.
             // Division truncates toward zero, so ids 28 and 29 also land in row 0, while id 27 or
             // lower gives a negative row and throws.
             this.TexMtxData[(id - TexMtx0) / 3, n] = value;
        }

        public override string TVName
        {
            get { return GenName("Translation and Matrix"); }
        }

        // Override TV data to list the viewport and matrix state
        public override List<string> TVData
        {
            get
            {
                StringBuilder sb = new StringBuilder(4096);
                List<string> stl = new List<string>();
                stl.Add("Viewport X = " + this.ViewportX.ToString());
                stl.Add("Viewport Y = " + this.ViewportY.ToString());
                stl.Add("Viewport W = " + this.ViewportW.ToString());
                stl.Add("Viewport H = " + this.ViewportH.ToString());
                stl.Add("Viewport Near = " + this.ViewportNear.ToString());
                stl.Add("Viewport Far = " + this.ViewportFar.ToString());
                stl.Add("Projection Type = " + Enum.GetName(typeof(GXProjectionType), this.ProjectionType));

                sb.Append("Projection Matrix = ");
                // The separator is skipped after the last value, giving a comma-separated list of
                // sixteen numbers.
                for (int i = 0; i < 16; i++)
                {
                    sb.Append(ProjectionMtxData[i].ToString());
                    if (i != 15)
                    {
                        sb.Append(", ");
                    }
                }
                stl.Add(sb.ToString());

                // CurrentMtx is named through GXPosNrmMtx, so the -1 default prints blank unless
                // that enum has a member with that value.
                stl.Add("CurrentMtx = " + Enum.GetName(typeof(GXPosNrmMtx), this.CurrentMtx));
                for (int i = 0; i < 10; i++)
                {
                    sb.Remove(0, sb.Length);
                    sb.Append("Pos Matrix " + i.ToString() + " = ");
                    for (int y = 0; y < 12; y++)
                    {
                        sb.Append(PosMtxData[i, y].ToString());
                        if (y != 11)
                        {
                            sb.Append(", ");
                        }
                    }
                    stl.Add(sb.ToString());
                }

                for (int i = 0; i < 10; i++)
                {
                    sb.Remove(0, sb.Length);
                    sb.Append("Nrm Matrix " + i.ToString() + " = ");
                    for (int y = 0; y < 9; y++)
                    {
                        sb.Append(NrmMtxData[i, y].ToString());
                        if (y != 8)
                        {
                            sb.Append(", ");
                        }
                    }
                    stl.Add(sb.ToString());
                }

                for (int i = 0; i < 10; i++)
                {
                    sb.Remove(0, sb.Length);
                    sb.Append("Tex Matrix " + i.ToString() + " = ");
                    for (int y = 0; y < 12; y++)
                    {
                        sb.Append(TexMtxData[i, y].ToString());
                        if (y != 11)
                        {
                            sb.Append(", ");
                        }
                    }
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
            ViewportX = -1;
            ViewportY = -1;
            ViewportW = -1;
            ViewportH = -1;
            ViewportNear = -1;
            ViewportFar = -1;
            CurrentMtx = -1;
            ProjectionType = -1;
            // Array.Clear sets the matrices to 0 rather than -1, so an unset matrix prints as
            // zeros while unset viewport fields print -1.
            Array.Clear(ProjectionMtxData, 0, ProjectionMtxData.Length);
            Array.Clear(PosMtxData, 0, PosMtxData.Length);
            Array.Clear(NrmMtxData, 0, NrmMtxData.Length);
            Array.Clear(TexMtxData, 0, TexMtxData.Length);
        }
    }
}
