/*
 * Builds four Telerik RadChart views of the non-free heap blocks in Mem.memBlocks. Two doughnut
 * charts show the most common block sizes and used percentages, and two frame-based charts show
 * bytes allocated and allocation counts over time. Repopulate copies the non-free blocks into
 * memBlocksSorted, sorts them by Time and then Handle, and fills every chart from that shared
 * list. Both time charts bind to the same allocDataCollection, which only
 * RepopulateBlockSizesVsTime fills, so it runs before RepopulateBlockAllocsVsTime. A context-menu
 * handler exports whichever chart it was opened on, choosing the format from the file extension.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Charting;

using EDLClassLib;

namespace RalvoRia
{
    /// <summary>
    /// Interaction logic for UserHeapChartView.xaml
    /// </summary>
    public partial class UserHeapChartView : UserControl
    {
        /// <summary>
        /// One point per distinct frame time. Size is the total bytes of all non-free blocks with
        /// that Time, and Allocs is how many blocks those were.
        /// </summary>
        class AllocData
        {
            /// <summary>
            /// Created for the first block seen at a time, so Allocs starts at 1 and later blocks
            /// at the same time add to Size and Allocs.
            /// </summary>
            public AllocData(int time, int size)
            {
                Time = time;
                Size = size;
                Allocs = 1;
            }
            public int Time { get; set; }
            public int Size { get; set; }
            public int Allocs { get; set; }
        }

        // just a local sorter in this file!
        static int MemBlockSorterTime(Mem.MemBlock x, Mem.MemBlock y)
        {
            // Comparison for List.Sort that orders blocks by Time ascending. It returns a
            // negative, zero or positive result, so blocks with equal Time still get a fixed
            // relative order from Handle.
            int retval = 0;
            int xi = x.Time;
            int yi = y.Time;
            retval = xi.CompareTo(yi);
            if (retval == 0)
            {
                retval = x.Handle.CompareTo(y.Handle); // shouldn't happen - just used to break ties
            }
            return retval;
        }

        // for holding our allocs in frame order
        List<Mem.MemBlock> memBlocksSorted = new List<Mem.MemBlock>();
        /// <summary>
        /// Shared by both time charts as their ItemsSource. Each RepopulateBlockSizesVsTime call
        /// clears and refills it. The 5000 is only a starting capacity.
        /// </summary>
        List<AllocData> allocDataCollection = new List<AllocData>(5000);

        public UserHeapChartView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Repopulate adds a new DataSeries to each doughnut chart without removing the old one, so
        /// clearing them here keeps a rebuilt chart from holding two series. The time charts are
        /// unbound rather than cleared.
        /// </summary>
        public void Reset()
        {
            this.heapChartViewBlockSizes.DefaultView.ChartArea.DataSeries.Clear();
            this.heapChartViewBlockSizes.ItemsSource = null;
            this.heapChartViewBlockUseds.DefaultView.ChartArea.DataSeries.Clear();
            this.heapChartViewBlockUseds.ItemsSource = null;

            this.heapChartViewSizeVsTime.ItemsSource = null;
            this.heapChartViewAllocsVsTime.ItemsSource = null;

            memBlocksSorted.Clear();
        }

        public void Repopulate()
        {
            // With no blocks at all, the charts keep whatever they showed before.
            if (Mem.memBlocks.Count == 0)
            {
                return;
            }

            memBlocksSorted.Clear();
            // The total count is an upper bound, since free blocks are skipped below.
            memBlocksSorted.Capacity = Mem.memBlocks.Count;
            foreach (Mem.MemBlock mb in Mem.memBlocks)
            {
                if (mb.BlockType != (int)Globals.PoolType.Free)
                {
                    memBlocksSorted.Add(mb);
                }
            }
            // sort the mem blocks in time order
            memBlocksSorted.Sort(MemBlockSorterTime);

            // The order matters for the last two calls: RepopulateBlockAllocsVsTime binds to
            // allocDataCollection but does not fill it.
            RepopulateCommonBlockSizes(heapChartViewBlockSizes);
            RepopulateCommonBlockUseds(heapChartViewBlockUseds);
            RepopulateBlockSizesVsTime(heapChartViewSizeVsTime);
            RepopulateBlockAllocsVsTime(heapChartViewAllocsVsTime);

        }

        /// <summary>
        /// Counts how many non-free blocks share each Size and ranks sizes by that count. It shows
        /// up to 13 as slices, each weighted as a fraction of all non-free blocks, and lumps the
        /// rest into an "Other" slice.
        /// </summary>
        void RepopulateCommonBlockSizes(RadChart ch)
        {
            int numToShow = 13; // once we get to 20 things start to go a bit weird visually

            // spew unique blocksizes sorted by usage
            Dictionary<int, int> blockSizes = new Dictionary<int, int>();
            int nonFreeCount = 0;
            foreach (Mem.MemBlock mb in memBlocksSorted)
            {
                // memBlocksSorted already holds only non-free blocks, so nonFreeCount ends up
                // equal to its Count.
                if (mb.BlockType != (int)Globals.PoolType.Free)
                {
                    int size = mb.Size;
                    if (!blockSizes.ContainsKey(size))
                    {
                        blockSizes.Add(size, 1);
                    }
                    else
                    {
                        blockSizes[size]++;
                    }
                    nonFreeCount++;
                }
            }

            // With fewer distinct sizes than 13, the limit drops to that number, so the countdown
            // below reaches zero on the last entry. If every block was free, the dictionary is
            // empty: the loop never runs, nonFreeCount is never divided by, and the series is
            // added empty.
            if (blockSizes.Count < numToShow)
            {
                numToShow = blockSizes.Count;
            }

            // Descending by count, so the loop takes the most common sizes first.
            var sorted = from entry in blockSizes orderby entry.Value descending select entry;

            ch.DefaultView.ChartArea.EnableAnimations = false;
            ch.DefaultView.ChartArea.EnableStripLinesAnimation = false;
            ch.DefaultView.ChartArea.SmartLabelsEnabled = true;

            ch.DefaultView.ChartTitle.Content = string.Format("Most-common block sizes");
            ch.DefaultView.ChartLegend.Header = "Size in bytes";

            // add a data series 
            DataSeries s = new DataSeries();
            s.Definition = new Doughnut3DSeriesDefinition();
            s.Definition.ShowItemLabels = false;
            s.Definition.ShowItemToolTips = true;
            // rem starts at the whole and loses each shown slice's share. What is left becomes the
            // "Other" slice. For example, with 10 blocks and shown counts of 6 and 3, rem is 1 -
            // 0.6 - 0.3 = 0.1. Rounding can leave a tiny positive rem even when every size is
            // shown, so "Other" is added only when some size was not.
            double rem = 1.0;
            foreach (var item in sorted)
            {
                double size = item.Key;
                double weight = (double)item.Value / nonFreeCount;
                rem -= weight;
                DataPoint dp = new DataPoint();
                dp.XValue = size;
                dp.YValue = weight;
                dp.LegendLabel = size.ToString();
                dp.Label = dp.LegendLabel;
                dp.Tooltip = string.Format("{0:0.00} % of blocks are {1} bytes in size", weight * 100.0, size);
                s.Add(dp);

                // Pre-decrement. Starting from 13, the 13th slice is added before the loop breaks.
                if (--numToShow == 0)
                {
                    break;
                }
            }
            if (rem > 0.0 && s.Count < blockSizes.Count)
            {
                DataPoint dp = new DataPoint();
                // "Other" stands for many sizes, so it has no single X value and gets 0.
                dp.XValue = 0.0;
                dp.YValue = rem;
                dp.LegendLabel = "Other";
                dp.Label = dp.LegendLabel;
                dp.Tooltip = string.Format("{0:0.00} % of blocks are other sizes", rem * 100.0);
                s.Add(dp);
            }

            ch.DefaultView.ChartArea.DataSeries.Add(s);
        }


        /// <summary>
        /// Same procedure as RepopulateCommonBlockSizes, but keyed on each block's Used value,
        /// which the labels treat as a percentage. For example, 4 blocks with Used 100, 100, 100
        /// and 50 give slices of 0.75 for 100 and 0.25 for 50, and no "Other" slice.
        /// </summary>
        void RepopulateCommonBlockUseds(RadChart ch)
        {
            int numToShow = 13; // once we get to 20 things start to go a bit weird visually

            // spew unique block-used percentages sorted by usage
            Dictionary<int, int> blockUseds = new Dictionary<int, int>();
            int nonFreeCount = 0;
            foreach (Mem.MemBlock mb in memBlocksSorted)
            {
                if (mb.BlockType != (int)Globals.PoolType.Free)
                {
                    int used = mb.Used;
                    if (!blockUseds.ContainsKey(used))
                    {
                        blockUseds.Add(used, 1);
                    }
                    else
                    {
                        blockUseds[used]++;
                    }
                    nonFreeCount++;
                }
            }

            // Clamped so the countdown below ends on the last distinct value.
            if (blockUseds.Count < numToShow)
            {
                numToShow = blockUseds.Count;
            }

            var sorted = from entry in blockUseds orderby entry.Value descending select entry;

            ch.DefaultView.ChartArea.EnableAnimations = false;
            ch.DefaultView.ChartArea.EnableStripLinesAnimation = false;
            ch.DefaultView.ChartArea.SmartLabelsEnabled = true;

            ch.DefaultView.ChartTitle.Content = string.Format("Most-common block-used percentages");
            ch.DefaultView.ChartLegend.Header = "Percentage used";

            // add a data series 
            DataSeries s = new DataSeries();
            s.Definition = new Doughnut3DSeriesDefinition();
            s.Definition.ShowItemLabels = false;
            s.Definition.ShowItemToolTips = true;
            double rem = 1.0;
            foreach (var item in sorted)
            {
                double used = item.Key;
                double weight = (double)item.Value / nonFreeCount;
                rem -= weight;

                DataPoint dp = new DataPoint();
                dp.XValue = used;
                dp.YValue = weight;
                dp.LegendLabel = used.ToString();
                dp.Label = dp.LegendLabel;
                dp.Tooltip = string.Format("{0:0.00} % of blocks use {1} % of their bytes", weight * 100.0, used);
                s.Add(dp);
                if (--numToShow == 0)
                {
                    break;
                }
            }
            // Only added when some distinct value was left out, so rounding leftovers after a
            // complete series never create a slice.
            if (rem > 0.0 && s.Count < blockUseds.Count)
            {
                DataPoint dp = new DataPoint();
                dp.XValue = 0.0;
                dp.YValue = rem;
                dp.LegendLabel = "Other";
                dp.Label = dp.LegendLabel;
                dp.Tooltip = string.Format("{0:0.00} % of blocks use other percentages", rem * 100.0);
                s.Add(dp);
            }

            ch.DefaultView.ChartArea.DataSeries.Add(s);
        }

        /// <summary>
        /// Groups non-free blocks by frame Time into AllocData points and binds the chart to them.
        /// For example, blocks of 100 and 40 bytes at frame 5 become one point with Time 5, Size
        /// 140 and Allocs 2.
        /// </summary>
        void RepopulateBlockSizesVsTime(RadChart ch)
        {
            // SortedDictionary keys by Time, so the enumeration below yields points in ascending
            // frame order for the X axis.
            SortedDictionary<int, AllocData> sortedAllocs = new SortedDictionary<int, AllocData>();
            foreach (Mem.MemBlock mb in memBlocksSorted)
            {
                if (mb.BlockType != (int)Globals.PoolType.Free)
                {
                    int time = mb.Time;
                    if (!sortedAllocs.ContainsKey(time))
                    {
                        sortedAllocs.Add(time, new AllocData(time, mb.Size));
                    }
                    else
                    {
                        sortedAllocs[time].Size += mb.Size;
                        sortedAllocs[time].Allocs++;
                    }
                }
            }

            // Cleared before refilling so points from an earlier populate do not remain.
            allocDataCollection.Clear();

            foreach (KeyValuePair<int, AllocData> k in sortedAllocs)
            {
                allocDataCollection.Add(k.Value);
            }

            ch.DefaultView.ChartArea.EnableAnimations = false;
            ch.DefaultView.ChartArea.EnableStripLinesAnimation = false;
            // Below 200 points, the chart plots every point instead of thinning them.
            ch.SamplingSettings.SamplingThreshold = 200; // don't sample for 'small' sets of things

            ch.DefaultView.ChartTitle.Content = "Block size vs time";
            ch.DefaultView.ChartLegend.Header = "Size in bytes";

            ch.DefaultView.ChartArea.SmartLabelsEnabled = true;
            ch.DefaultView.ChartLegend.UseAutoGeneratedItems = true;
            // The legend is generated but collapsed, since the axis titles already name the
            // plotted value.
            ch.DefaultView.ChartLegend.Visibility = Visibility.Collapsed;
            ch.DefaultView.ChartArea.LabelFormatBehavior = LabelFormatBehavior.FormatString;

            ch.DefaultView.ChartArea.AxisX.Title = "Frame";
            ch.DefaultView.ChartArea.AxisY.Title = "Number of bytes allocated";
            ch.DefaultView.ChartArea.AxisX.MajorGridLinesVisibility = Visibility.Visible;
            ch.DefaultView.ChartArea.AxisY.MajorGridLinesVisibility = Visibility.Visible;
            ch.DefaultView.ChartArea.AxisX.MinorGridLinesVisibility = Visibility.Collapsed;
            ch.DefaultView.ChartArea.AxisY.MinorGridLinesVisibility = Visibility.Collapsed;
            ch.DefaultView.ChartArea.AxisX.StripLinesVisibility = Visibility.Hidden;
            ch.DefaultView.ChartArea.AxisY.StripLinesVisibility = Visibility.Hidden;

            // Binding happens last, after the list is complete and the chart is configured.
            ch.ItemsSource = allocDataCollection;
        }

        /// <summary>
        /// Only configures the chart and binds it. Its data is the allocDataCollection already
        /// built by RepopulateBlockSizesVsTime, so calling this on its own shows whatever that list
        /// last held.
        /// </summary>
        void RepopulateBlockAllocsVsTime(RadChart ch)
        {
            ch.DefaultView.ChartArea.EnableAnimations = false;
            ch.DefaultView.ChartArea.EnableStripLinesAnimation = false;
            // Below 200 points, the chart plots every point instead of thinning them.
            ch.SamplingSettings.SamplingThreshold = 200; // don't sample for 'small' sets of things

            ch.DefaultView.ChartTitle.Content = "Allocations vs time";
            ch.DefaultView.ChartLegend.Header = "Number of allocations";

            ch.DefaultView.ChartArea.SmartLabelsEnabled = true;
            ch.DefaultView.ChartLegend.UseAutoGeneratedItems = true;
            ch.DefaultView.ChartLegend.Visibility = Visibility.Collapsed;
            ch.DefaultView.ChartArea.LabelFormatBehavior = LabelFormatBehavior.FormatString;

            ch.DefaultView.ChartArea.AxisX.Title = "Frame";
            ch.DefaultView.ChartArea.AxisY.Title = "Number of allocations";
            ch.DefaultView.ChartArea.AxisX.MajorGridLinesVisibility = Visibility.Visible;
            ch.DefaultView.ChartArea.AxisY.MajorGridLinesVisibility = Visibility.Visible;
            ch.DefaultView.ChartArea.AxisX.MinorGridLinesVisibility = Visibility.Collapsed;
            ch.DefaultView.ChartArea.AxisY.MinorGridLinesVisibility = Visibility.Collapsed;
            ch.DefaultView.ChartArea.AxisX.StripLinesVisibility = Visibility.Hidden;
            ch.DefaultView.ChartArea.AxisY.StripLinesVisibility = Visibility.Hidden;

            ch.ItemsSource = allocDataCollection;
        }

        /// <summary>
        /// Runs from a chart's context menu. It asks for a file name and exports that chart in the
        /// format matching the extension.
        /// </summary>
        private void RadMenuItem_Click_Export(object sender, RadRoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.FileName = "MemoryReportChart"; // Default file name
            dlg.DefaultExt = ".png"; // Default file extension
            dlg.Filter = "PNG Files|*.png|JPEG Files|*.jpg|BMP Files|*.bmp|XPS Files|*.xps|ExcelML files|*.xls"; // Filter files by extension

            // Show save file dialog box
            var result = dlg.ShowDialog();

            // Process save file dialog box results
            if (result == true)
            {
                // Save document
                string filename = dlg.FileName;
                // Any failure below, including a sender not parented by a ContextMenu, is reported
                // through MyException.ExceptionMsg rather than thrown.
                try
                {
                    // Exports the chart whose context menu was used.
                    RadChart rc = ((ContextMenu)((RadMenuItem)sender).Parent).PlacementTarget as RadChart;
                    // Matched after upper-casing, so ".Png" and ".png" both match. Only these five
                    // exact extensions are handled, so "chart.jpeg" reaches the warning.
                    switch (System.IO.Path.GetExtension(filename).ToUpper())
                    {
                        case ".PNG":
                            rc.ExportToImage(filename);
                            break;
                        case ".JPG":
                            rc.ExportToImage(filename, new JpegBitmapEncoder());
                            break;
                        case ".BMP":
                            rc.ExportToImage(filename, new BmpBitmapEncoder());
                            break;
                        case ".XPS":
                            rc.ExportToXps(filename);
                            break;
                        case ".XLS":
                            rc.ExportToExcelML(filename);
                            break;
                        default:
                            MyUtils.WarningDialog("Invalid file type");
                            break;
                    }
                }
                catch (Exception ex)
                {                    
                    // The full exception text, including the stack trace, is passed on.
                    MyException.ExceptionMsg(ex.ToString());
                }
            }
        }
    }
}
