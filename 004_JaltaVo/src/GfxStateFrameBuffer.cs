/*
 * Holds frame buffer texture-copy settings as plain integer fields and turns them into labelled
 * text lines through the TVName, TVData and TVShow overrides. The constructor runs Initialize,
 * which sets every field to -1 to mark it unset until outside code assigns the public fields
 * directly.
 */
using System;
using Swizzler;
using System.Collections.Generic;

namespace JaltaVo
{
    public class GfxStateFrameBuffer : GfxStateBase
    {
        /// <summary>
        /// The four source-rectangle values are stored exactly as the caller supplies them, with no
        /// checking, and stay -1 until assigned.
        /// </summary>
        public int TexCopySrcLeft;              // tcsl
        public int TexCopySrcTop;               // tcst
        public int TexCopySrcWd;                // tcsw
        public int TexCopySrcHt;                // tcsh
        public int TexCopyDstWd;                // tcdw
        public int TexCopyDstHt;                // tcdh
        /// <summary>
        /// TVData names this value through GXTexFmt; when no member has the value, Enum.GetName
        /// returns null and the line prints with an empty name.
        /// </summary>
        public int TexCopyDstFmt;               // tdf
        public int TexCopyDstMipmap;            // tcmm
        public int SamplePattern;               // spat
        public int VfFilter;                    // vfilt

        // Constructor for class to create default data
        public GfxStateFrameBuffer()
        {
            Initialize();
        }

        public override string TVName
        {
            get { return GenName("FrameBuffer"); }
        }

        // Override TV data to list the frame buffer copy state
        public override List<string> TVData
        {
            get
            {
                // The list is rebuilt on every read, so it always shows the current field values;
                // the last three fields are named through GXBool.
                return new List<string>()
                {
                    "TexCopySrcLeft = " + this.TexCopySrcLeft.ToString(),                  
                    "TexCopySrcTop = " + this.TexCopySrcTop.ToString(),                  
                    "TexCopySrcWd = " + this.TexCopySrcWd.ToString(),                  
                    "TexCopySrcHt = " + this.TexCopySrcHt.ToString(),                  
                    "TexCopyDstWd = " + this.TexCopyDstWd.ToString(),                  
                    "TexCopyDstHt = " + this.TexCopyDstHt.ToString(),                  
                    "TexCopyDstFmt = " + Enum.GetName(typeof(GXTexFmt), this.TexCopyDstFmt),                  
                    "TexCopyDstMipmap = " + Enum.GetName(typeof(GXBool), this.TexCopyDstMipmap),                  
                    "SamplePattern = " + Enum.GetName(typeof(GXBool), this.SamplePattern),                  
                    "VfFilter = " + Enum.GetName(typeof(GXBool), this.VfFilter),                  
                };
            }
        }

        public override bool TVShow
        {
            get { return true; }
        }

        // Init a class back to default
        public void Initialize()
        {
            // -1 is the unset marker that the scalar fields of the other state classes here also
            // use.
            TexCopySrcLeft = -1;
            TexCopySrcTop = -1;
            TexCopySrcWd = -1;
            TexCopySrcHt = -1;
            TexCopyDstWd = -1;
            TexCopyDstHt = -1;
            TexCopyDstFmt = -1;
            TexCopyDstMipmap = -1;
            SamplePattern = -1;
            VfFilter = -1;
        }
    }
}
