using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace JaltaVo
{
    /// <summary>
    /// The frames of the open capture, in file order (index = frame index).
    /// </summary>
    public class FrameCollectionManager : ObservableCollection<GfxFrame>
    {
        public void Reset()
        {
            Clear();
        }
    }

    /// <summary>
    /// Every texture command of the capture, in the order they were met.
    /// </summary>
    public class TextureCollectionManager : ObservableCollection<TextureObject>
    {
        public void Reset()
        {
            Clear();
        }

        /// <summary>
        /// The position of the first texture whose id (its slot) is texId, or -1.
        /// </summary>
        public int IndexOf(int texId)
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i].Cmd.Slot == texId)
                {
                    return i;
                }
            }
            return -1;
        }
    }

    /// <summary>
    /// The textures bound to the texture maps in the state of the selected batch.
    /// </summary>
    public class TextureSlotsManager : ObservableCollection<TextureObject>
    {
        public void Reset(ItemsControl itemsControl)
        {
            Clear();
            itemsControl.ItemsSource = null;
        }

        public void Update(GfxStateManager state, ItemsControl itemsControl)
        {
            Clear();
            GfxStateTextures textures = state.TextureState;
            for (int map = 0; textures != null && map < 8; map++)
            {
                int i = Window1.TextureCollection.IndexOf(textures[map]);
                if (textures[map] >= 0 && i >= 0)
                {
                    Add(Window1.TextureCollection[i]);
                }
            }
            itemsControl.ItemsSource = this;
        }
    }

    /// <summary>
    /// A picture file, read the first time its Bitmap is asked for (null when there is no file).
    /// </summary>
    public class BitmapObject
    {
        private string fileName;
        private BitmapSource bitmap;

        public BitmapObject(string fileName)
        {
            this.fileName = fileName;
        }

        public BitmapSource Bitmap
        {
            get
            {
                if (bitmap == null && System.IO.File.Exists(fileName))
                {
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.UriSource = new Uri(System.IO.Path.GetFullPath(fileName));
                    image.EndInit();
                    image.Freeze();
                    bitmap = image;
                }
                return bitmap;
            }
        }
    }

    /// <summary>
    /// The pictures shown so far, one object per file name, so each file is read once.
    /// </summary>
    public class BitmapCollectionManager
    {
        private Dictionary<string, BitmapObject> bitmaps = new Dictionary<string, BitmapObject>(StringComparer.OrdinalIgnoreCase);

        public void Reset()
        {
            bitmaps.Clear();
        }

        public BitmapObject FindByFileName(string fileName)
        {
            BitmapObject obj;
            if (!bitmaps.TryGetValue(fileName, out obj))
            {
                obj = new BitmapObject(fileName);
                bitmaps.Add(fileName, obj);
            }
            return obj;
        }
    }

    /// <summary>
    /// The 3D models of the Geometry tab.
    /// </summary>
    public class GeometryCollectionManager
    {
    }

    /// <summary>
    /// One row of the batch times grid and one column of its charts.
    /// </summary>
    public class GfxBatchTimeData
    {
        public GfxBatchTimeData(int frameIndex, int batchIndex, float gpu, float cpu)
        {
            LVFrameIndex = frameIndex;
            LVBatchIndex = batchIndex;
            LVBatchTimeGPU = gpu;
            LVBatchTimeCPU = cpu;
        }

        public int LVFrameIndex { get; private set; }
        public int LVBatchIndex { get; private set; }
        public float LVBatchTimeGPU { get; private set; }
        public float LVBatchTimeCPU { get; private set; }

        /// <summary>
        /// The GPU time the CPU time does not cover.
        /// </summary>
        public float LVBatchTimeStall
        {
            get { return Math.Max(0.0f, LVBatchTimeGPU - LVBatchTimeCPU); }
        }
    }

    /// <summary>
    /// The batch times of every frame, for the grid and charts of the Batch Times tab.
    /// </summary>
    public class BatchTimeManager : ObservableCollection<GfxBatchTimeData>
    {
        /// <summary>
        /// Set by Populate so that the grid's first selection change selects every row.
        /// </summary>
        public bool SelectAllFlag { get; set; }

        public void Populate(FrameCollectionManager frames)
        {
            foreach (GfxFrame frm in frames)
            {
                foreach (GfxBatch bat in frm.GfxBatches)
                {
                    Add(new GfxBatchTimeData(bat.FrameIndex, bat.BatchIndex, bat.BatchTimeGPU, bat.BatchTimeCPU));
                }
            }
            SelectAllFlag = true;
        }

        public void Depopulate()
        {
            Clear();
        }

        public void ResetControls(DataGrid dataGrid)
        {
            SelectAllFlag = false;
            dataGrid.UnselectAllCells();
        }
    }
}
