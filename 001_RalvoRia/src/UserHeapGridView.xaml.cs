/*
 * Shows the shared memory-block collection in a grid and keeps the selection in step across
 * several views: the grid, two tree views looked up by name on the main window, and each heap's
 * block control. A selection change in the grid gathers the selected blocks and calls
 * UpdateAllSelections. That method updates each block's IsSelected flag, remembers the list and
 * pushes it to the other views. The updatingSelection flag stops the grid events raised while this
 * code rewrites the grid selection from looping back into SelectMemBlocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

using static RalvoRia.Mem;

namespace RalvoRia
{
    public partial class UserHeapGridView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// While this is true, UpdateAllSelections still updates block flags and the other views
        /// but skips SelectMemBlocks.
        /// </summary>
        bool updatingSelection = false;
        public UserHeapGridView()
        {
            InitializeComponent();

            // The grid binds directly to the shared Mem.memBlocks collection, so its rows follow
            // that collection.
            this.dataGridHeapView.ItemsSource = Mem.memBlocks;
        }

        public void Reset()
        {
            this.dataGridHeapView.SelectedItems.Clear();

            // Clear row header column filtering.
            this.dataGridHeapView.FilterDescriptors.Clear();
            this.dataGridHeapView.SortDescriptors.Clear();
            this.dataGridHeapView.GroupDescriptors.Clear();
            // Empties the file list passed to the editor helper on double-click.
            this.VSFilenames.Clear();
        }

        public void Repopulate()
        {
            if (EDLClassLib.MyUtils.IsInDesignMode)
                return;

            // Clearing the grid selection raises SelectionChanged; the flag stops the resulting
            // UpdateAllSelections call from writing back into the grid.
            updatingSelection = true;
            Reset();
            Populate();
            this.dataGridHeapView.SelectedItems.Clear();
            updatingSelection = false;
        }

        void Populate()
        {
        }

        /// <summary>
        /// Holds the blocks from the last UpdateAllSelections call; the SelectedItems property
        /// returns this same list.
        /// </summary>
        private List<MemBlock> lastSelectedItems = new List<MemBlock>(10000);

        private void SelectMemBlocks(List<MemBlock> blocks)
        {
            var blocksClone = blocks;

            // An empty list leaves the grid selection as it is.
            if (blocksClone.Count == 0)
                return;
            var dataGrid = this.dataGridHeapView;

            if (dataGrid != null && !updatingSelection)
            {
                // Each SelectedItems change below raises SelectionChanged; with the flag set,
                // those nested UpdateAllSelections calls do not re-enter this method.
                updatingSelection = true;

                dataGrid.SelectedItems.Clear();
                foreach (var block in blocksClone)
                    dataGrid.SelectedItems.Add(block);

                dataGrid.ScrollIntoView(blocksClone[0]);


                // The as cast yields null when no element has that name or it is of another type,
                // so a missing view is skipped.
                UserHeapTreeView treeText = System.Windows.Application.Current.MainWindow.FindName("userHeapTreeViewText") as UserHeapTreeView;
                if (treeText != null)
                {
                    treeText.SelectMemBlocks(blocksClone);
                }
                UserHeapTreeViewCall treeCall = System.Windows.Application.Current.MainWindow.FindName("userHeapTreeViewCall") as UserHeapTreeViewCall;
                if (treeCall != null)
                {
                    treeCall.SelectMemBlocks(blocksClone);
                }



                updatingSelection = false;
            }
        }

        private void dataGrid1_SelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            RadGridView grid = sender as RadGridView;

            if (grid != null)
            {
                List<MemBlock> selectedBlocks = new List<MemBlock>(grid.SelectedItems.Count);
                foreach (MemBlock mb in grid.SelectedItems)
                {
                    selectedBlocks.Add(mb);
                }
                UpdateAllSelections(selectedBlocks);
            }
        }

        public List<MemBlock> SelectedItems
        {
            get { return lastSelectedItems; }
        }

        public void UpdateAllSelections(List<MemBlock> blocks)
        {
            // Except acts as a set difference: with last {A,B} and new {B,C}, A is cleared, C is
            // set and B is left untouched.
            var unselectedBlocks = lastSelectedItems.Except(blocks).ToList();
            foreach (MemBlock mb in unselectedBlocks)
            {
                mb.IsSelected = false;
            }

            var newlySelectedBlocks = blocks.Except(lastSelectedItems).ToList();
            foreach (MemBlock mb in newlySelectedBlocks)
            {
                mb.IsSelected = true;
            }

            // The contents are copied into the kept list rather than storing a reference to the
            // caller's list.
            lastSelectedItems.Clear();
            lastSelectedItems.AddRange(blocks);

            if (!updatingSelection)
            {
                SelectMemBlocks(blocks);
            }

            UserHeapTreeView treeText = System.Windows.Application.Current.MainWindow.FindName("userHeapTreeViewText") as UserHeapTreeView;
            if (treeText != null)
            {
                treeText.SelectMemBlocks(blocks);
            }
            UserHeapTreeViewCall treeCall = System.Windows.Application.Current.MainWindow.FindName("userHeapTreeViewCall") as UserHeapTreeViewCall;
            if (treeCall != null)
            {
                treeCall.SelectMemBlocks(blocks);
            }

            // Each heap's block map paints the selected blocks.
            foreach (MainWindow.UserHeapControlInfo info in ((MainWindow)System.Windows.Application.Current.MainWindow).userHeapControls)
            {
                info.heapBlockControl.SelectMemBlocks(blocks);
            }
        }

        List<String> VSFilenames = new List<String>(2000);

        private void dataGridHeapView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only the first remembered block is used, and nothing happens if it has no file name.
            if (lastSelectedItems.Count > 0)
            {
                MemBlock mb = lastSelectedItems[0];
                String filename = mb.File;

                if (filename != null && filename.Length > 0)
                {
                    var line = mb.Line;
                    // The target name joins a fixed prefix with an entry of Mem.memInfoText.
                    var app = "EngineXT_" + Mem.memInfoText[1];
                    EDLClassLib.MyUtils.VSHelper.VisualStudioGotoFileLine(app, filename, line, VSFilenames);
                }
            }
        }
    }
}
