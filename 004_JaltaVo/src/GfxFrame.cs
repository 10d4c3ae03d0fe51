/*
 * Holds one captured frame and splits its stream of tokenized command lines into batches.
 * AddCommand is called once per line, in order. It opens a new GfxBatch when the previous one was
 * closed and builds the command object named by the first token. It closes the batch after an EFB
 * command or a command whose second token is CopyTex. BatchTime lines only set the current batch's
 * times.
 */
using System.Collections.Generic;

namespace JaltaVo
{
    public class GfxFrame
    {
        int frameIndex;
        string dataDir;

        /// <summary>
        /// Starts at -1 so the first pre-increment gives batch 0. After that it is the index of the
        /// last batch added.
        /// </summary>
        int batchIndex = -1;
        /// <summary>
        /// True means the next line, of any kind, opens a new batch. It starts true so the first
        /// line creates batch 0.
        /// </summary>
        bool startOfBatch = true;

        List<GfxBatch> gfxBatches = new List<GfxBatch>();

        // ctor

        public GfxFrame(int frameIndex, string baseDir)
        {
            this.frameIndex = frameIndex;
            this.dataDir = baseDir;
        }

        // properties

        public int FrameIndex
        {
            get { return frameIndex; }
        }

        public string GfxFrameName
        {
            get
            {
                return "Frame " + this.frameIndex.ToString();
            }
        }

        public string DataDir
        {
            get { return dataDir; }
        }

        public List<GfxBatch> GfxBatches
        {
            get
            {
                return gfxBatches;
            }

            set
            {
                gfxBatches = value;
            }
        }

        public bool Show
        {
            get
            {
                return true;
            }
        }

        public void AddCommand(ref string[] toks)
        {
            if (this.startOfBatch)
            {
                this.startOfBatch = false;
                this.gfxBatches.Add(new GfxBatch(this.frameIndex, ++this.batchIndex));
            }
            GfxCmdBase cmdobj = null;
            // Position the new command will take in the current batch, e.g. 0 for its first
            // command.
            int cmdIndex = this.gfxBatches[this.batchIndex].GfxCmds.Count;
            switch (toks[0])
            {
                case "Command":
                    cmdobj = new GfxCmdCommand(this.frameIndex, this.batchIndex, cmdIndex, ref toks);
                    break;
                case "Texture":
                    cmdobj = new GfxCmdTexture(this.frameIndex, this.batchIndex, cmdIndex, ref toks);
                    break;
                case "EFB":
                    cmdobj = new GfxCmdEFB(this.frameIndex, this.batchIndex, cmdIndex, ref toks);
                    break;
                case "BatchTime":
                    // toks[2] is optional, and without it the CPU time is 0. A BatchTime right
                    // after a closed batch lands in a fresh batch.
                    this.gfxBatches[this.batchIndex].BatchTimeGPU = EDLClassLib.MyUtils.FloatParse(toks[1]);
                    float val = 0.0f;
                    if (toks.Length > 2)
                    {
                        val = EDLClassLib.MyUtils.FloatParse(toks[2]);
                    }
                    this.gfxBatches[this.batchIndex].BatchTimeCPU = val;
                    break;
                default:
                    throw new EDLClassLib.MyException("Unknown command " + toks[0]);
            }

            if (cmdobj != null)
            {
                // toks[1] is read for every command type, so each such line needs a second token.
                if (cmdobj is GfxCmdEFB || toks[1] == "CopyTex")
                {
                    this.startOfBatch = true;
                }
                this.gfxBatches[this.batchIndex].GfxCmds.Add(cmdobj);
            }
        }
    }
}
