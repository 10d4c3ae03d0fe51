/*
 * Groups the commands recorded between two batch breaks of one frame, with the batch's GPU and CPU
 * times. GfxFrame.AddCommand creates each batch with its frame and batch indices, appends parsed
 * commands through GfxCmds and stores times from BatchTime lines. The display name comes from the
 * last visible Command entry, and the EFB file names come from the first EFB command in the list.
 */
using System.Collections.Generic;

namespace JaltaVo
{
    public class GfxBatch
    {
        int frameIndex;
        int batchIndex;
        float batchTimeGPU;
        float batchTimeCPU;
        /// <summary>
        /// Commands in the order AddCommand appended them; each command's cmdIndex is its position
        /// here when it was added.
        /// </summary>
        List<GfxCmdBase> gfxCmds = new List<GfxCmdBase>();

        // ctor

        public GfxBatch(int frameIndex, int batchIndex)
        {
            this.frameIndex = frameIndex;
            this.batchIndex = batchIndex;
            this.batchTimeGPU = 0.0f;
            this.batchTimeCPU = 0.0f;
        }

        // properties

        public int FrameIndex
        {
            get { return frameIndex; }
        }

        public int BatchIndex
        {
            get { return batchIndex; }
        }

        public string GfxBatchName
        {
            get
            {
                string cmd = string.Empty;
                if (gfxCmds.Count != 0)
                {
                    // Scans from the end so the latest visible Command wins; for batch 3 with no
                    // such command the name is "Batch 3 : ".
                    for (int i = gfxCmds.Count - 1; i >= 0; i--)
                    {
                        GfxCmdCommand cmdobj = gfxCmds[i] as GfxCmdCommand;
                        if (cmdobj != null && cmdobj.Show)
                        {
                            cmd = cmdobj.CmdData;
                            break;
                        }
                    }
                }

                return "Batch " + this.batchIndex.ToString() + " : " + cmd;
            }
        }

        public string EFBFileName
        {
            get
            {
                // Uses only the first EFB command; an empty string means the batch has none.
                foreach (GfxCmdBase c in this.gfxCmds)
                {
                    if (c is GfxCmdEFB)
                    {
                        return ((GfxCmdEFB)c).FileName;
                    }
                }
                return string.Empty;
            }
        }

        public string EFBFileNameZ
        {
            get
            {
                foreach (GfxCmdBase c in this.gfxCmds)
                {
                    if (c is GfxCmdEFB)
                    {
                        // Null rather than empty when that EFB command had a single argument,
                        // since fileNameZ is set only for two or more.
                        return ((GfxCmdEFB)c).FileNameZ;
                    }
                }
                return string.Empty;
            }
        }

        public float BatchTimeGPU
        {
            get
            {
                return batchTimeGPU;
            }

            set
            {
                batchTimeGPU = value;
            }
        }

        public float BatchTimeCPU
        {
            get
            {
                return batchTimeCPU;
            }

            set
            {
                batchTimeCPU = value;
            }
        }

        public List<GfxCmdBase> GfxCmds
        {
            get
            {
                return gfxCmds;
            }

            set
            {
                gfxCmds = value;
            }
        }

        public bool Show
        {
            get
            {
                return true;
            }
        }
    }
}
