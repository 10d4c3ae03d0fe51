using System;
using System.Collections.Generic;
using System.Windows;

namespace JaltaVo
{
    // Handles the scissor and cull state
    public class GfxStateClipAndCull : GfxStateBase
    {
        public int ScissorX;
        public int ScissorY;
        public int ScissorW;
        public int ScissorH;
        /// <summary>
        /// A GXCullMode value, -1 until captured.
        /// </summary>
        public int CullModeMode;

        // Constructor for class to create default data
        public GfxStateClipAndCull()
        {
            Initialize();
        }

        /// <summary>
        /// The scissor box in EFB pixels.
        /// </summary>
        public Rect TVScissorRect
        {
            get { return new Rect(ScissorX, ScissorY, Math.Max(0, ScissorW), Math.Max(0, ScissorH)); }
        }

        public override string TVName
        {
            get { return GenName("ClipAndCull"); }
        }

        public override List<string> TVData
        {
            get
            {
                return new List<string>()
                {
                    "ScissorX = " + this.ScissorX.ToString(),
                    "ScissorY = " + this.ScissorY.ToString(),
                    "ScissorW = " + this.ScissorW.ToString(),
                    "ScissorH = " + this.ScissorH.ToString(),
                    "CullMode = " + Enum.GetName(typeof(GXCullMode), this.CullModeMode),
                };
            }
        }

        public override bool TVShow
        {
            get { return true; }
        }

        // Init a class back to default: the whole 640x528 EFB
        public void Initialize()
        {
            ScissorX = 0;
            ScissorY = 0;
            ScissorW = 640;
            ScissorH = 528;
            CullModeMode = -1;
        }
    }
}
