/*
 * Parses a Texture command into slot, format, width, height, file path and mip count. The file is
 * resolved against the owning frame's DataDir, with its extension set to MyImageFile.FileExt.
 * CmdData rebuilds the comma-joined text from the arguments.
 */
using System.Text;
using EDLClassLib;

namespace JaltaVo
{
    public class GfxCmdTexture : GfxCmdBase
    {
        int slot; // texture unit
        int format; // texture format
        int width; // width of texture
        int height; // height of texture
        int numMips;
        string fileName; // texture file name

        // ctor

        public GfxCmdTexture(int frameIndex, int batchIndex, int cmdIndex, ref string[] toks)
            : base(frameIndex, batchIndex, cmdIndex, ref toks)
        {
            // Expects at least five arguments, the first four integers. int.Parse throws on a
            // non-numeric value, and a shorter argument list also throws, so a malformed line
            // stops construction.
            this.slot = int.Parse(CmdArgs[0]);
            this.format = int.Parse(CmdArgs[1]);
            this.width = int.Parse(CmdArgs[2]);
            this.height = int.Parse(CmdArgs[3]);
            string fn = CmdArgs[4];
            // Window1.FrameCollection must already hold an entry for this frame index.
            string actualFileName = Window1.FrameCollection[this.FrameIndex].DataDir + @"\" + fn;
            this.fileName = System.IO.Path.ChangeExtension(actualFileName, EDLClassLib.MyImageFile.FileExt);

            // The sixth argument is optional; a line with exactly five arguments keeps one mip
            // level.
            this.numMips = 1; // default
            if (CmdArgs.Count > 5)
            {
                this.numMips = int.Parse(CmdArgs[5]);
            }
            
        }

        // properties

        public int Slot
        {
            get { return slot; }
        }

        public int Format
        {
            get { return format; }
        }

        public int Width
        {
            get { return width; }
        }

        public int Height
        {
            get { return height; }
        }

        public int NumMips
        {
            get { return numMips; }
        }

        public string FileName
        {
            get { return fileName; }
        }


        public override string CmdData
        {
            get
            {
                // Arguments 0,1,64,64,t.raw give "Texture,0,1,64,64,t.raw".
                StringBuilder sb = new StringBuilder("Texture", 256);
                foreach (string arg in this.CmdArgs)
                {
                    sb.Append(",");
                    sb.Append(arg);
                }
                return sb.ToString();
            }
        }

        public override bool Show
        {
            get
            {
                return false;
            }
        }
    }
}
