using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Sample.Controls;

namespace RalvoRia
{
    /// <summary>
    /// Interaction logic for UserHeapBlockView.xaml
    /// </summary>
    public partial class UserHeapBlockView : UserControl
    {
        // Variables used when populating HeapBlock

        public static double surfaceWidth = 1;
        /// <summary>
        /// Static, so it is shared by every instance: bytes of heap data per drawn unit. A new
        /// value applies on the next Populate.
        /// </summary>
        public static int unitGranularity = 16;
        public static int unitSize = 8;
        public static int unitsPerRow = 1;

        // Index of the heap being displayed
        private int heapInd = -1;

        // Resizing timer
        private System.Timers.Timer resizeTimer = new System.Timers.Timer();

        // Paints the polygons of the selected blocks and restores them
        private SelectedItemManager selectedItemManager = new SelectedItemManager();

        public UserHeapBlockView()
        {
            TextOptions.SetTextFormattingMode(this, TextFormattingMode.Display);
            InitializeComponent();

	    GC.KeepAlive(resizeTimer); // ensure not GC'ed
            resizeTimer.Elapsed += new System.Timers.ElapsedEventHandler(ResizingDone);
            // Quiet period in ms after the last size change before redrawing.
            resizeTimer.Interval = 500;
        }

        /// <summary>
        /// Only stores the index, so call Repopulate to draw. Until this is called, heapInd is -1
        /// and Repopulate draws nothing.
        /// </summary>
        public void SetHeapInd(int heapInd)
        {
            this.heapInd = heapInd;
        }

        public void Reset()
        {
            VirtualCanvas vc = virtualCanas1;

            vc.VirtualChildren.Clear();
        }

        public void Repopulate()
        {
            contextMenuHeapBlockView.IsOpen = false;
            // Covers -1 (no heap chosen) and any index outside Mem.memHeaps.
            if(heapInd < 0 || heapInd >= Mem.memHeaps.Count)
                return;

            Populate();
        }

        private void RadioButton_Checked_g16(object sender, RoutedEventArgs e)
        {
            unitGranularity = 16;
            Repopulate();
        }
        private void RadioButton_Checked_g32(object sender, RoutedEventArgs e)
        {
            unitGranularity = 32;
            Repopulate();
        }
        private void RadioButton_Checked_g64(object sender, RoutedEventArgs e)
        {
            unitGranularity = 64;
            Repopulate();
        }
        private void RadioButton_Checked_g128(object sender, RoutedEventArgs e)
        {
            unitGranularity = 128;
            Repopulate();
        }
        private void RadioButton_Checked_g256(object sender, RoutedEventArgs e)
        {
            unitGranularity = 256;
            Repopulate();
        }
        private void RadioButton_Checked_g512(object sender, RoutedEventArgs e)
        {
            unitGranularity = 512;
            Repopulate();
        }
        private void RadioButton_Checked_g1024(object sender, RoutedEventArgs e)
        {
            unitGranularity = 1024;
            Repopulate();
        }
        private void RadioButton_Checked_b4(object sender, RoutedEventArgs e)
        {
            unitSize = 4;
            Repopulate();
        }
        private void RadioButton_Checked_b8(object sender, RoutedEventArgs e)
        {
            unitSize = 8;
            Repopulate();
        }
        private void RadioButton_Checked_b12(object sender, RoutedEventArgs e)
        {
            unitSize = 12;
            Repopulate();
        }
        private void RadioButton_Checked_b16(object sender, RoutedEventArgs e)
        {
            unitSize = 16;
            Repopulate();
        }

        /// <summary>
        /// Each size change restarts the 500 ms timer, so a drag-resize redraws once, after it
        /// settles. The width is still recorded every time, so that redraw uses the final size.
        /// </summary>
        private void vsp_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            resizeTimer.Stop();
            resizeTimer.Start();

            // Note the size of the surfaceWidth, accounting for the scrollbar.
            surfaceWidth = e.NewSize.Width - 20;
        }

        private void ResizingDone(Object sender, System.Timers.ElapsedEventArgs e)
        {
            // The timer auto-resets by default, and stopping it gives one redraw per burst of
            // resizes.
            resizeTimer.Stop();
            // Elapsed runs on a thread-pool thread and Repopulate touches WPF objects, so the work
            // is marshalled to the UI thread.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate()
            {
                Repopulate();
            }));
        }

        /// <summary>
        /// The grid view owns the selection and this view only forwards to it. Without an element
        /// named "userHeapGridView" in the main window, the call does nothing.
        /// </summary>
        public static void SelectBlocks(List<Mem.MemBlock> blocks)
        {
            UserHeapGridView hgv = Application.Current.MainWindow.FindName("userHeapGridView") as UserHeapGridView;
            if (hgv != null)
            {
                hgv.UpdateAllSelections(blocks);
            }
        }

        /// <summary>
        /// Paints the polygons of the given blocks, after restoring those of the last selection.
        /// A block the trees' selection holds twice is painted once, so its own colour is kept.
        /// </summary>
        public void SelectMemBlocks(List<Mem.MemBlock> blocks)
        {
            selectedItemManager.Restore();
            selectedItemManager.Clear();
            foreach (Mem.MemBlock mb in blocks.Distinct())
            {
                selectedItemManager.Add(mb);
            }
        }

        /// <summary>
        /// Returns a new list copied from the grid view's selection, so callers can change it
        /// without touching the grid's collection. It is empty when the grid view is not found.
        /// </summary>
        public static List<Mem.MemBlock> SelectedBlocks()
        {
            List<Mem.MemBlock> blocks = new List<Mem.MemBlock>();
            UserHeapGridView hgv = Application.Current.MainWindow.FindName("userHeapGridView") as UserHeapGridView;
            if(hgv != null)
            {
                blocks = new List<Mem.MemBlock>(hgv.SelectedItems);
            }
            return blocks;
        }

        /// <summary>
        /// One drawn piece of a block for VirtualCanvas. A block may yield two MyShapes sharing one
        /// MemBlock (case 0x5 in Populate).
        /// </summary>
        private class MyShape : IVirtualChild
	{
            Rect _bounds;
            UIElement _visual;
            PointCollection pts;
            Mem.MemBlock memBlock;
            Brush blockColour;
            UserHeapBlockView owner;

            public Mem.MemBlock Block { get { return memBlock; } }
            public Brush BlockColour { get { return blockColour; } }

           public event EventHandler BoundsChanged;

            public MyShape(int x, int y, PointCollection pts, Mem.MemBlock mb, int alternationIndex, UserHeapBlockView owner)
            {
                this.pts = pts;
                memBlock = mb;
                blockColour = mb.BlockColour(alternationIndex);
                this.owner = owner;

                // Points are absolute canvas coordinates, so with x and y at 0 the size is the
                // largest point. pts must be non-empty, otherwise the size stays negative infinity
                // and Size rejects it.
                double maxX = Double.NegativeInfinity;
                double maxY = Double.NegativeInfinity;
                foreach (Point pt in pts)
                {
                    maxX = Math.Max(maxX, pt.X);
                    maxY = Math.Max(maxY, pt.Y);
                }

                this._bounds = new Rect(new Point(x, y), new Size(maxX, maxY));
            }

            public UIElement Visual
            {
                get { return _visual; }
            }

            public UIElement CreateVisual(VirtualCanvas parent)
            {
                if (_visual == null)
                {
                    Polygon p = new System.Windows.Shapes.Polygon();

                    // The blockStyle Fill binding to BlockColour resolves against this object.
                    p.DataContext = this; // Set to this to get this objects bounds.
                    p.Style = (Style)owner.Resources["blockStyle"]; // Set style to have animation on hover.
                    p.MouseLeftButtonDown += polygonMouseLeftButtonDown;
                    p.Tag = memBlock;
                    p.Stroke = new SolidColorBrush(Colors.Black);
                    // ToolTipOpening is raised only when ToolTip is non-null, so an empty one is
                    // set here. Content is filled on opening and cleared on closing, so tooltip
                    // text exists only for the hovered block.
                    p.ToolTip = new System.Windows.Controls.ToolTip();
                    p.Points = pts;
                    p.ToolTipOpening += polygonToolTipOpening;
                    p.ToolTipClosing += polygonToolTipClosing;

                    _visual = p;
                    owner.selectedItemManager.AddMemBlockPoly(memBlock, p);
                }
                return _visual;
            }

            public void DisposeVisual()
            {
                _visual = null;
            }

            public Rect Bounds
            {
                get { return _bounds; }
            }

            private void polygonMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
            {
                Polygon p = sender as Polygon;
                if(p != null && p.Tag != null)
                {
                    Mem.MemBlock block = p.Tag as Mem.MemBlock;
                    if (block != null)
                    {
			// Ctrl toggles the block in the current selection
                        if ( System.Windows.Input.Keyboard.IsKeyDown((System.Windows.Input.Key.LeftCtrl)) ||
                             System.Windows.Input.Keyboard.IsKeyDown((System.Windows.Input.Key.RightCtrl)) )
                        {
                            List<Mem.MemBlock> currentBlocks = UserHeapBlockView.SelectedBlocks();
                            if ( ! currentBlocks.Contains(block) )
                            {
                                currentBlocks.Add(block);
                            }
                            else
                            {
                                currentBlocks.Remove(block);
                            }
                            UserHeapBlockView.SelectBlocks(currentBlocks);
                        }
                        else
                        {
                            UserHeapBlockView.SelectBlocks(new List<Mem.MemBlock>{ block });
                        }
                    }
                }
            }

            private void polygonToolTipOpening(object sender, ToolTipEventArgs e)
            {
                Polygon p = sender as Polygon;
                if (p != null)
                {
                    ToolTip tip = p.ToolTip as ToolTip;
                    if (tip == null)
                    {
                        tip = new System.Windows.Controls.ToolTip();
                        p.ToolTip = tip;
                    }

                    if (p.Tag != null)
                    {
                        Mem.MemBlock block = p.Tag as Mem.MemBlock;
                        if (block != null)
                        {
                            tip.Content = block.BlockToolTip;
                        }
                    }
                }
            }

            private void polygonToolTipClosing(object sender, ToolTipEventArgs e)
            {
                Polygon p = sender as Polygon;
                if (p != null)
                {
                    ToolTip tip = p.ToolTip as ToolTip;
                    if (tip != null)
                    {
                        tip.Content = null;
                    }
                }
            }   
        }
        
        /// <summary>
        /// Rebuilds every shape for the chosen heap from scratch. Blocks go in Mem.memBlocks order,
        /// left to right in rows of unitsPerRow units, each starting where the previous one ended.
        /// Blocks of other heaps take no space. heapInd must be valid: Repopulate checks it, this
        /// method does not.
        /// </summary>
        public void Populate()
        { 
            VirtualCanvas vc = virtualCanas1;

            selectedItemManager.Clear();
            selectedItemManager.ClearMemBlockPolys();
            vc.VirtualChildren.Clear();

            // pixel width of a unit
            var unitSizeX = unitSize;

            // Number of bytes per unit.
            var nBytesPerUnit = unitGranularity;

            unitsPerRow = (int)(surfaceWidth / unitSizeX);
            var unitsPerRowX = unitsPerRow;
            // surfaceWidth starts at 1, so until the first size change, or whenever the width is
            // below one unit, the canvas stays empty.
            if (unitsPerRowX <= 0) { return; }

            // track layout across rows.

            var currentUnitPosInRow = 0;
            // Counts rows, not pixels: it is multiplied by unitSizeX to get a row's top y.
            var currentPixelPosInRow = 0;

            // alternation index for block colouring.
            var y = 0;

            var currentHeapInd = heapInd;

            var blockHdrsz = Mem.memHeaps[currentHeapInd].BlockHdrSize;

            foreach (var block in Mem.memBlocks)
            {
                if (block.HeapInd == currentHeapInd)
                {

                    // nSectorsRemaining
                    // number of total unit sectors the current block takes for display.
                    var n = (block.Size + blockHdrsz) / nBytesPerUnit;

                    var allUnitsRemnInRow = 0;
                    // n is truncated, e.g. (100 + 16) / 16 = 7. A block smaller than one unit
                    // gives 0 and is still drawn as 1 unit.
                    if (n==0) { n = 1; }

                    allUnitsRemnInRow = n;

                    // fill current row as much as possible.
                    if (currentUnitPosInRow + allUnitsRemnInRow > unitsPerRowX) // if row cannot take this whole block.
                    {
                        // fill the remn of row with this one.
                        allUnitsRemnInRow = unitsPerRowX - currentUnitPosInRow;
                    }

                    // n now holds the units that spill past the current row. With 10 units per
                    // row, column 7 and n 25, 3 units go here and 22 remain: 2 full rows plus 2 on
                    // the row after.
                    n -= allUnitsRemnInRow;

                    // we now need some blocks to print all of the sectors that are left.
                    // e.g. we are dealing with total of 6 sectors and the left over is now down to 5,
                    // then this will produce 0 complete rows and partial 5 units.
                    var numCompleteRows = n / unitsPerRowX;
                    var numRemnPartialSectors = n - numCompleteRows * unitsPerRowX;

                    // shape info

                    // left edge of a row.
                    var r_partial = 0;

                    // pixel positions
                    var px_unit_begin_curr = currentPixelPosInRow * unitSizeX;
                    var px_unit_end_curr = px_unit_begin_curr + unitSizeX;

                    var px_unit_begin_next = unitsPerRowX * unitSizeX;

                    var px_curr_left = currentUnitPosInRow * unitSizeX;

                    var py = y;

                    // indicates whether to have just one continuous shape or two/three discontinuous
                    int whatToFill = 0;
                    if (allUnitsRemnInRow != 0)
                    {
                        whatToFill |= 0x1;
                    }
                    if (numCompleteRows != 0)
                    {
                        whatToFill |= 0x2;
                    }
                    if (numRemnPartialSectors != 0)
                    {
                        whatToFill |= 0x4;
                    }

                    PointCollection pc = new PointCollection();

                    // Shape positions
                    var x = 0;
                    var y_pos = 0;

                    // Pieces that share a row edge are traced as one outline. In 0x5 there are no
                    // full rows between head and tail, so they need not overlap horizontally and
                    // become two MyShapes for the same block.
                    switch (whatToFill)
                    {
                        case 0x1:
                            pc.Add(new System.Windows.Point(px_curr_left, px_unit_begin_curr));
                            pc.Add(new System.Windows.Point(px_curr_left + allUnitsRemnInRow * unitSizeX, px_unit_begin_curr));
                            pc.Add(new System.Windows.Point(px_curr_left + allUnitsRemnInRow * unitSizeX, px_unit_end_curr));
                            pc.Add(new System.Windows.Point(px_curr_left, px_unit_end_curr));
                            vc.VirtualChildren.Add(new MyShape(x, y_pos, pc, block, py, this)); // :"block", being MemBlock here.
                            break;

                        case 0x2:
                            pc.Add(new System.Windows.Point(r_partial, px_unit_end_curr));
                            pc.Add(new System.Windows.Point(unitsPerRowX * unitSizeX, px_unit_end_curr));
                            pc.Add(new System.Windows.Point(unitsPerRowX * unitSizeX, px_unit_end_curr + (numCompleteRows) * unitSizeX));
                            pc.Add(new System.Windows.Point(r_partial, px_unit_end_curr + (numCompleteRows) * unitSizeX));
                            vc.VirtualChildren.Add(new MyShape(x, y_pos, pc, block, py, this)); // :"block", being MemBlock here.
                            break;

                        // Six points: the head from the current column to the right edge, the full
                        // rows below it, then closed back along the bottom of the current row.
                        case 0x3:
                            pc.Add(new System.Windows.Point(px_curr_left, px_unit_begin_curr));
                            pc.Add(new System.Windows.Point(unitsPerRowX * unitSizeX, px_unit_begin_curr));
                            pc.Add(new System.Windows.Point(unitsPerRowX * unitSizeX, px_unit_end_curr + (numCompleteRows) * unitSizeX));
                            pc.Add(new System.Windows.Point(0, px_unit_end_curr + (numCompleteRows) * unitSizeX));
                            pc.Add(new System.Windows.Point(0, px_unit_end_curr));
                            pc.Add(new System.Windows.Point(px_curr_left, px_unit_end_curr));
                            vc.VirtualChildren.Add(new MyShape(x, y_pos, pc, block, py, this)); // :"block", being MemBlock here.
                            break;

                        case 0x5:
                            pc.Add(new System.Windows.Point(px_curr_left, px_unit_begin_curr));
                            pc.Add(new System.Windows.Point(unitsPerRowX * unitSizeX, px_unit_begin_curr));
                            pc.Add(new System.Windows.Point(unitsPerRowX * unitSizeX, px_unit_end_curr));
                            pc.Add(new System.Windows.Point(px_curr_left, px_unit_end_curr));
                            vc.VirtualChildren.Add(new MyShape(x, y_pos, pc, block, py, this)); // :"block", being MemBlock here.

                            PointCollection pc1 = new PointCollection();
                            pc1.Add(new System.Windows.Point(0, px_unit_end_curr + numCompleteRows * unitSizeX));
                            pc1.Add(new System.Windows.Point(unitSizeX * numRemnPartialSectors, px_unit_end_curr + (numCompleteRows) * unitSizeX));
                            pc1.Add(new System.Windows.Point(unitSizeX * numRemnPartialSectors, px_unit_end_curr + ((numCompleteRows) + 1) * unitSizeX));
                            pc1.Add(new System.Windows.Point(0, px_unit_end_curr + ((numCompleteRows) + 1) * unitSizeX));
                            vc.VirtualChildren.Add(new MyShape(x, y_pos, pc1, block, py, this)); // :"block", being MemBlock here.
                            break;

                        case 0x6:
                            pc.Add(new System.Windows.Point(0, px_unit_end_curr));
                            pc.Add(new System.Windows.Point(unitsPerRowX * unitSizeX, px_unit_end_curr));
                            pc.Add(new System.Windows.Point(unitsPerRowX * unitSizeX, px_unit_end_curr + (numCompleteRows) * unitSizeX));
                            pc.Add(new System.Windows.Point(unitSizeX * numRemnPartialSectors, px_unit_end_curr + (numCompleteRows) * unitSizeX));
                            pc.Add(new System.Windows.Point(unitSizeX * numRemnPartialSectors, px_unit_end_curr + ((numCompleteRows) + 1) * unitSizeX));
                            pc.Add(new System.Windows.Point(0, px_unit_end_curr + ((numCompleteRows) + 1) * unitSizeX));
                            vc.VirtualChildren.Add(new MyShape(x, y_pos, pc, block, py, this)); // :"block", being MemBlock here.
                            break;

                        // Example: unit 8 px, 10 units per row, row 2, column 7, n 25. The head
                        // covers x 56–80, y 16–24, the two full rows y 24–40 and the tail x 0–16,
                        // y 40–48, traced as one eight-point outline.
                        case 0x7:
                            pc.Add(new System.Windows.Point(px_curr_left, px_unit_begin_curr));
                            pc.Add(new System.Windows.Point(unitsPerRowX * unitSizeX, px_unit_begin_curr));
                            pc.Add(new System.Windows.Point(unitsPerRowX * unitSizeX, px_unit_end_curr + (numCompleteRows) * unitSizeX));
                            pc.Add(new System.Windows.Point(unitSizeX * numRemnPartialSectors, px_unit_end_curr + (numCompleteRows) * unitSizeX));
                            pc.Add(new System.Windows.Point(unitSizeX * numRemnPartialSectors, px_unit_end_curr + ((numCompleteRows) + 1) * unitSizeX));
                            pc.Add(new System.Windows.Point(0, px_unit_end_curr + ((numCompleteRows) + 1) * unitSizeX));
                            pc.Add(new System.Windows.Point(0, px_unit_end_curr));
                            pc.Add(new System.Windows.Point(px_curr_left, px_unit_end_curr));
                            vc.VirtualChildren.Add(new MyShape(x, y_pos, pc, block, py, this)); // :"block", being MemBlock here.
                            break;
                    } // switch end.


                    // A head that reaches the row end wraps to column 0 of the next row before the
                    // full rows and tail are added. In the example, column 7 + 3 wraps to row 3,
                    // then row 5, column 2, which is where the next block starts.
                    currentUnitPosInRow = currentUnitPosInRow + allUnitsRemnInRow;
                    if (currentUnitPosInRow >= unitsPerRowX)
                    {
                        currentUnitPosInRow = 0;
                        currentPixelPosInRow++;
                    }

                    currentPixelPosInRow = currentPixelPosInRow + numCompleteRows;
                    currentUnitPosInRow = currentUnitPosInRow + numRemnPartialSectors;

                    // Counts only blocks of this heap, so neighbouring blocks get consecutive
                    // indices for BlockColour.
                    y++; // next alternation index.

                } // heapIdx match

            } // for each unit block.

            // The new polygons show the current selection too.
            SelectMemBlocks(SelectedBlocks());

        }

    }
}
