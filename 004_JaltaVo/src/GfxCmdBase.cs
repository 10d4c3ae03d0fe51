/*
 * Holds one parsed command's frame, batch and command indices and its argument tokens. Virtual
 * members give defaults for subclasses to override: no data, no colour, and shown.
 */
using System.Windows.Media;
using System.Collections.Generic;

namespace JaltaVo
{
    public class GfxCmdBase
    {
        private int frameIndex;
        private int batchIndex;
        private int cmdIndex;

        private List<string> cmdArgs = new List<string>();

        public GfxCmdBase(int frameIndex, int batchIndex, int cmdIndex, ref string[] toks)
        {
            this.frameIndex = frameIndex;
            this.batchIndex = batchIndex;
            this.cmdIndex = cmdIndex;

            // Starts at 1 so the first token is skipped, e.g. {"a","b","c"} gives CmdArgs
            // {"b","c"}, and a one-token array gives none.
            for (int i = 1; i < toks.Length; ++i) {
                cmdArgs.Add(toks[i]);
            }
        }

        public int FrameIndex { get { return frameIndex; } }
        public int BatchIndex { get { return batchIndex; } }
        public int CmdIndex { get { return cmdIndex; } }

        public List<string> CmdArgs { get { return cmdArgs; } }

        public virtual string CmdData { get { return null; } }
        public virtual SolidColorBrush CmdColour { get { return null; } }
        public virtual bool Show { get { return true; } }
    }
}
