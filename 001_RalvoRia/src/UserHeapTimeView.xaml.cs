/*
 * Shows heap blocks on a horizontal timeline: every distinct TimeIndex among non-free blocks in
 * Mem.memBlocks becomes one column, and each column has one slot per thread row. Repopulate
 * rebuilds the columns and binds them to the items control, and Reset unbinds them. Command
 * handlers turn a clicked slot or column into a list of MemBlocks. SelectBlocks passes that list
 * to the UserHeapGridView it finds by name on the main window. Tooltip text for a block is set
 * when its tooltip opens and cleared when it closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

using static RalvoRia.Mem;

namespace RalvoRia
{
    public partial class UserHeapTimeView : UserControl
    {
        /// <summary>
        /// A single collection instance is reused: Init rebuilds it in place and Reset empties it.
        /// </summary>
        TimelineItemCollection timelineItemCollection = new TimelineItemCollection();

        public UserHeapTimeView()
        {
            // TextFormattingMode is an inherited attached property, so setting it on the control
            // applies it to text in its descendants.
            TextOptions.SetTextFormattingMode(this, TextFormattingMode.Display);

            InitializeComponent();
        }

        public void Reset()
        {
            timelineItemCollection.Clear();
            // List<T> raises no change notifications, so the source is detached instead of relying
            // on the control to notice the cleared list.
            itemsControlHeapTimeView.ItemsSource = null;
        }

        public void Repopulate()
        {
            // With no blocks the existing columns and binding are left as they are.
            if (Mem.memBlocks.Count == 0)
                return;
            timelineItemCollection.Init();
            itemsControlHeapTimeView.ItemsSource = timelineItemCollection;
        }

        /// <summary>
        /// Turns the wheel into horizontal scrolling. A positive delta moves one line left and any
        /// other delta moves one line right. Handled stops the default vertical scroll.
        /// </summary>
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scrollviewer = sender as ScrollViewer;
            if (e.Delta > 0)
            {
                scrollviewer.LineLeft();
            }
            else
            {
                scrollviewer.LineRight();
            }
            e.Handled = true;
        }

        /// <summary>
        /// Replaces the grid selection with the single block in the clicked slot. A slot with no
        /// block has a null Block, so nothing is selected.
        /// </summary>
        private void OnSelectBlock(object sender, ExecutedRoutedEventArgs args)
        {
            if (args.Parameter != null)
            {
                var memBlocks = new List<MemBlock>(1);
                TimelineItem.TimelineItemBlock tib = args.Parameter as TimelineItem.TimelineItemBlock;
                if (tib != null)
                {
                    MemBlock mb = tib.Block;
                    if (mb != null)
                    {
                        memBlocks.Add(mb);
                        SelectBlocks(memBlocks);
                    }
                }
            }
        }

        /// <summary>
        /// Toggles the clicked block within the grid's current selection, adding it if absent and
        /// removing it if present.
        /// </summary>
        private void OnSelectBlockC(object sender, ExecutedRoutedEventArgs args)
        {
            if (args.Parameter != null)
            {
                UserHeapGridView grid = System.Windows.Application.Current.MainWindow.FindName("userHeapGridView") as UserHeapGridView;
                if (grid != null)
                {
                    // A new list is built, so adding or removing below works on this copy rather
                    // than on the grid's SelectedItems.
                    var memBlocks = new List<MemBlock>(grid.SelectedItems);

                    TimelineItem.TimelineItemBlock tib = args.Parameter as TimelineItem.TimelineItemBlock;
                    if (tib != null)
                    {
                        MemBlock mb = tib.Block;
                        if (mb != null)
                        {
                            if (!memBlocks.Contains(mb))
                            {
                                memBlocks.Add(mb);
                            }
                            else
                            {
                                memBlocks.Remove(mb);
                            }
                            SelectBlocks(memBlocks);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Selects every block whose Time equals the column's Time. The scan is over all of
        /// Mem.memBlocks, including Free blocks, not just the blocks shown in the column.
        /// </summary>
        private void OnSelectTime(object sender, ExecutedRoutedEventArgs args)
        {
            if (args.Parameter != null)
            {
                var memBlocks = new List<MemBlock>(Mem.memBlocks.Count);

                TimelineItem ti = args.Parameter as TimelineItem;
                foreach (MemBlock mb in Mem.memBlocks)
                {
                    if (mb.Time == ti.Time)
                        memBlocks.Add(mb);
                }
                SelectBlocks(memBlocks);
            }
        }

        /// <summary>
        /// If no element named userHeapGridView is found, the selection is silently dropped.
        /// </summary>
        private void SelectBlocks(List<MemBlock> blocks)
        {
            UserHeapGridView grid = System.Windows.Application.Current.MainWindow.FindName("userHeapGridView") as UserHeapGridView;
            if (grid != null)
            {
                grid.UpdateAllSelections(blocks);
            }
        }

        /// <summary>
        /// Creates the ToolTip on first use and fills it from the MemBlock in the Border's Tag only
        /// while it is open.
        /// </summary>
        void Time_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            Border border = sender as Border;

            if (border != null)
            {
                ToolTip tt = border.ToolTip as ToolTip;
                if (tt == null)
                {
                    tt = new ToolTip();
                    border.ToolTip = tt;
                }
                MemBlock mb = border.Tag as MemBlock;
                if (mb != null)
                {
                    tt.Content = mb.BlockToolTip;
                }
            }
        }

        void Time_ToolTipClosing(object sender, ToolTipEventArgs e)
        {
            Border border = sender as Border;

            if (border != null)
            {
                ToolTip tt = border.ToolTip as ToolTip;
                if (tt != null)
                {
                    tt.Content = null;
                }
            }
        }

        /// <summary>
        /// One timeline column. It holds a fixed list of slots indexed by thread row, and its
        /// Handle and Time come from the last block passed to Set.
        /// </summary>
        class TimelineItem
        {
            int handle;
            int time;

            public class TimelineItemBlock
            {
                MemBlock memBlock;
                System.Windows.Media.Brush blockColour;
                public MemBlock Block { get { return memBlock; } set { memBlock = value; } }
                public System.Windows.Media.Brush BlockColour { get { return blockColour; } set { blockColour = value; } }
            }

            List<TimelineItemBlock> memBlocks = new List<TimelineItemBlock>();

            public TimelineItem(int blocksPerItem)
            {
                // Replaces the list from the field initializer with one presized to blocksPerItem,
                // containing empty slots.
                memBlocks = new List<TimelineItemBlock>(blocksPerItem);
                for (int i = 0; i < blocksPerItem; ++i)
                {
                    memBlocks.Add(new TimelineItemBlock());
                }
            }
            public List<TimelineItemBlock> MemBlocks { get { return memBlocks; } }
            public void Set(MemBlock mb, int alternationIndex)
            {
                // ThreadRow selects the slot, so a block with ThreadRow 2 fills the third slot.
                // Slots that no block reaches keep a null Block and a null colour.
                memBlocks[mb.ThreadRow].Block = mb;
                // The column index is used as the alternation index, so a block's colour can vary
                // between neighbouring columns.
                memBlocks[mb.ThreadRow].BlockColour = mb.BlockColour(alternationIndex);
                this.handle = mb.Handle;
                this.time = mb.Time;
            }
            public int Handle { get { return handle; } }
            public int Time { get { return time; } }
        }

        class TimelineItemCollection : List<TimelineItem>
        {
            public TimelineItemCollection()
            {
            }

            /// <summary>
            /// Maps each TimeIndex to its column position. SortedDictionary keeps keys ascending,
            /// so columns appear in TimeIndex order.
            /// </summary>
            SortedDictionary<UInt64, int> dic = new SortedDictionary<UInt64, int>();

            public void Init()
            {
                // The number of blocks per item will be capped at the number of thread types
                int blocksPerItem = Mem.memThreadMap.Count;
                dic.Clear();
                foreach (var mb in Mem.memBlocks)
                {
                    if (mb.BlockType != MemBlock.MemType.Free)
                    {
                        var tind = mb.TimeIndex;
                        if (!dic.ContainsKey(tind))
                            dic.Add(tind, 0);
                    }
                }

                // The keys are copied into a list to number them. For example, keys 40, 10 and 25
                // sort to 10, 25, 40 and map to columns 0, 1 and 2.
                var times = new List<UInt64>(dic.Keys);
                for (int i = 0; i < times.Count; ++i)
                {
                    dic[times[i]] = i;
                }

                // Clear must come first, because setting Capacity below the current Count throws.
                Clear();
                this.Capacity = dic.Count;
                for (int i = 0; i < dic.Count; ++i)
                {
                    this.Add(new TimelineItem(blocksPerItem));
                }

                // Second pass: each non-free block is written into the slot for its thread row in
                // its TimeIndex column.
                foreach (var mb in Mem.memBlocks)
                {
                    if (mb.BlockType != MemBlock.MemType.Free)
                    {
                        // Free blocks are skipped in both passes, so every lookup here finds
                        // its key. A later block with the same TimeIndex and ThreadRow replaces an
                        // earlier one.
                        int index = dic[mb.TimeIndex];
                        this[index].Set(mb, index);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Static routed commands registered with UserHeapTimeView as owner type, each identified by
    /// its name string.
    /// </summary>
    public class UserHeapTimeViewCommands
    {
        public static RoutedCommand SelectBlock = new RoutedCommand("SelectBlock", typeof(UserHeapTimeView));
        public static RoutedCommand SelectBlockC = new RoutedCommand("SelectBlockC", typeof(UserHeapTimeView));
        public static RoutedCommand SelectTime = new RoutedCommand("SelectTime", typeof(UserHeapTimeView));
    }
}
