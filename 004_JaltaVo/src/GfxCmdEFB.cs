/*
 * Represents an EFB command. Its constructor turns the first argument into a color-image path and
 * an optional second argument into a z-buffer path, both under the owning frame's DataDir with the
 * extension replaced by MyImageFile.FileExt.
 */
using System.Text;
using EDLClassLib;

namespace JaltaVo
{
    public class GfxCmdEFB : GfxCmdBase
    {
        string fileName; // for color image
        string fileNameZ; // for z-buffer

        // ctor

        public GfxCmdEFB(int frameIndex, int batchIndex, int cmdIndex, ref string[] toks)
            : base(frameIndex, batchIndex, cmdIndex, ref toks)
        {
            string fn = CmdArgs[0];
            // Window1.FrameCollection must already hold this frame's entry. A name a.raw under
            // DataDir D becomes D\a with that extension.
            string actualFileName = Window1.FrameCollection[this.FrameIndex].DataDir + @"\" + fn;
            this.fileName = System.IO.Path.ChangeExtension(actualFileName, EDLClassLib.MyImageFile.FileExt);


            if (CmdArgs.Count >= 2)
            {
                fn = CmdArgs[1];
                actualFileName = Window1.FrameCollection[this.FrameIndex].DataDir + @"\" + fn;
                this.fileNameZ = System.IO.Path.ChangeExtension(actualFileName, EDLClassLib.MyImageFile.FileExt);
            }
        }


        // properties

        public string FileName
        {
            get { return fileName; }
        }

        public string FileNameZ
        {
            get { return fileNameZ; }
        }

        public override string CmdData
        {
            get
            {
                // Rebuilds the line as "EFB" followed by each argument after a comma, so arguments
                // a and b give "EFB,a,b".
                StringBuilder sb = new StringBuilder("EFB", 256);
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
