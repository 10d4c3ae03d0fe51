/*
 * Tracks lighting channel control and colour state in four channel slots and lists them as text.
 * Each setter passes the GXChannelID it receives to CalcIndex, which returns a colour slot and an
 * alpha slot, and then writes the same value to both. For the colour and combined ids the two
 * slots are the same, while GX_ALPHA0 and GX_ALPHA1 write two different slots at once. The
 * constructor runs Initialize, which sets every field to -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace JaltaVo
{
    // Handles Lighting Wii State
    public class GfxStateLighting : GfxStateBase
    {
        /// <summary>
        /// CalcIndex returns slot numbers 0 to 3 into this many slots, and TVData prints them in
        /// that order.
        /// </summary>
        const int MaxChans = 4;

        public struct _Chan
        {            
            // Light Channel
            public int enable;          // func

            // Ambient/Material colour
            public int ambsrc;          // func
            public int matsrc;          // func

            // Lighting mask
            public int lightmask;       // params

            // Type of light requested by Channel 
            public int difffn,          // func
                attnfn;                 // func

            // Colour Store               
            public int ambcolour;
            /// <summary>
            /// Both colours are stored as packed ints, and TVData prints them in hex, so the -1
            /// default shows as ffffffff.
            /// </summary>
            public int matcolour;

        }
        // Lighting Function
        public int NumChans;            // xf_color_num

        _Chan[] Chan = new _Chan[MaxChans];

        // Constructor for class to create default data
        public GfxStateLighting()
        {
            Initialize();
        }

        /// <summary>
        /// Maps a channel id to two slot numbers. For example, GX_ALPHA0 gives colindex 0 and
        /// alphaindex 2, so one write touches slots 0 and 2, while GX_COLOR1A1 gives 3 and 3 and
        /// touches one slot. Any other id gives -1 for both.
        /// </summary>
        public void CalcIndex(int chan, out int colindex, out int alphaindex)
        {
            switch (chan)
            {
                case (int)GXChannelID.GX_COLOR0: colindex = 0; alphaindex = 0; break;
                case (int)GXChannelID.GX_COLOR1: colindex = 1; alphaindex = 1; break;
                case (int)GXChannelID.GX_COLOR0A0: colindex = 2; alphaindex = 2; break;
                case (int)GXChannelID.GX_COLOR1A1: colindex = 3; alphaindex = 3; break;
                case (int)GXChannelID.GX_ALPHA0: colindex = 0; alphaindex = 2; break;
                case (int)GXChannelID.GX_ALPHA1: colindex = 1; alphaindex = 3; break;
                // The setters do not check for -1, so an unknown chan makes their array write
                // throw IndexOutOfRangeException.
                default: colindex = -1; alphaindex = -1; break;
            }
        }

        public void SetChanCtrl(int chan, int enable, int ambsrc, int matsrc, int lightmask, int difffn, int attnfn)
        {
            // These starting values are always replaced, because CalcIndex assigns both out
            // parameters on every path.
            int colindex = -1, alphaindex = -1;

            CalcIndex(chan, out colindex, out alphaindex);

            // Light Channel
            this.Chan[colindex].enable = this.Chan[alphaindex].enable = enable;

            // Ambient/Material colour
            this.Chan[colindex].ambsrc = this.Chan[alphaindex].ambsrc = ambsrc;
            this.Chan[colindex].matsrc = this.Chan[alphaindex].matsrc = matsrc;

            // Lighting mask
            this.Chan[colindex].lightmask = this.Chan[alphaindex].lightmask = lightmask;

            // Type of light requested by Channel 
            this.Chan[colindex].difffn = this.Chan[alphaindex].difffn = difffn;
            this.Chan[colindex].attnfn = this.Chan[alphaindex].attnfn = attnfn;
        }

        /// <summary>
        /// Changes only matcolour in the resolved slots and leaves the control fields from
        /// SetChanCtrl as they were.
        /// </summary>
        public void SetChanMatColour(int chan, int matcolour)
        {
            int colindex = -1, alphaindex = -1;
            CalcIndex(chan, out colindex, out alphaindex);

            this.Chan[colindex].matcolour = this.Chan[alphaindex].matcolour = matcolour;
        }

        public void SetChanAmbColour(int chan, int ambcolour)
        {
            int colindex = -1, alphaindex = -1;
            CalcIndex(chan, out colindex, out alphaindex);

            this.Chan[colindex].ambcolour = this.Chan[alphaindex].ambcolour = ambcolour;
        }

        public override string TVName
        {
            get { return GenName("Lighting"); }
        }

        // Override TV data to combine results forming complete lights
        public override List<string> TVData
        {
            get
            {
                StringBuilder sb = new StringBuilder(4096);
                List<string> stl = new List<string>();
                stl.Add("NumChans = " + this.NumChans.ToString());
                for (int i = 0; i < MaxChans; i++)
                {
                    sb.Remove(0, sb.Length);
                    // Slot i is labelled with the GXChannelID member whose value is i, not with
                    // the id the caller passed to the setter.
                    sb.Append("Channel " + Enum.GetName(typeof(GXChannelID), i));
                    sb.Append(" enable = " + Enum.GetName(typeof(GXBool), this.Chan[i].enable));
                    sb.Append(" ambsrc = " + Enum.GetName(typeof(GXColorSrc), this.Chan[i].ambsrc));
                    sb.Append(" matsrc = " + Enum.GetName(typeof(GXColorSrc), this.Chan[i].matsrc));
                    // lightmask is printed in hex, so a mask of 5 shows as 5 and the -1 default as
                    // ffffffff.
                    sb.AppendFormat(" lightmask = {0:x}", this.Chan[i].lightmask);
                    sb.Append(" difffn = " + Enum.GetName(typeof(GXDiffuseFn), this.Chan[i].difffn));
                    sb.Append(" attnfn = " + Enum.GetName(typeof(GXAttnFn), this.Chan[i].attnfn));

                    sb.AppendFormat(" ambcolour = {0:x}", this.Chan[i].ambcolour);
                    sb.AppendFormat(" matcolour = {0:x}", this.Chan[i].matcolour);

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
            // No method here assigns NumChans, so apart from this reset it is set only through the
            // public field.
            NumChans = -1;
            for (int i = 0; i < MaxChans; i++)
            {
                Chan[i].enable = -1;
                Chan[i].ambsrc = -1;
                Chan[i].matsrc = -1;
                Chan[i].lightmask = -1;
                Chan[i].difffn = -1;
                Chan[i].attnfn = -1;
                
                Chan[i].ambcolour = -1;
                Chan[i].matcolour = -1;
            }
        }
    }
}
