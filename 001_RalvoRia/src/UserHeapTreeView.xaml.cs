/*
 * Shows the non-free heap blocks as a Telerik tree list, built by TreeBuilder from each block's
 * '|'-separated Text plus a leaf label, and keeps its selection in step with UserHeapGridView. The
 * updatingSelection flag is raised around each programmatic rebuild or selection change, so the
 * SelectionChanged handler and SelectMemBlocks ignore the events they cause themselves, and the
 * two views do not echo selections back and forth. The sort radio buttons store an order and queue
 * a rebuild at background priority. Holding Ctrl while expanding a row expands the full hierarchy
 * of every top-level item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using EDLClassLib;
using Telerik.Windows.Controls;


namespace RalvoRia
{
    /// <summary>
    /// Interaction logic for UserHeapTreeView.xaml
    /// </summary>
    public partial class UserHeapTreeView : UserControl
    {
        /// <summary>
        /// Bound once in the constructor. Reset and Populate clear and refill this same instance,
        /// so the binding is never replaced.
        /// </summary>
        AddRangeObservableCollection<TreeBuilder.TreeViewNode> treeViewData = new AddRangeObservableCollection<TreeBuilder.TreeViewNode>();
        bool updatingSelection = false;
        TreeBuilder.TreeSortOrder sortOrder = TreeBuilder.TreeSortOrder.Size;

        public UserHeapTreeView()
        {
            // Display formatting is inherited by the tree's text, and it is set on this control
            // before its content is created.
            TextOptions.SetTextFormattingMode(this, TextFormattingMode.Display);
            InitializeComponent();
            treeViewHeapTreeView.ItemsSource = treeViewData;
        }

        /// <summary>
        /// Besides the nodes and selection, this drops any filter, grouping or sort descriptors, so
        /// a rebuilt tree shows only TreeBuilder's own ordering.
        /// </summary>
        public void Reset()
        {
            this.treeViewData.Clear();
            this.treeViewHeapTreeView.SelectedItems.Clear();
            this.treeViewHeapTreeView.FilterDescriptors.Clear();
            this.treeViewHeapTreeView.GroupDescriptors.Clear();
            this.treeViewHeapTreeView.SortDescriptors.Clear();
        }

        public void Repopulate()
        {
            // Raised before Reset, because clearing SelectedItems fires SelectionChanged. Without
            // the flag, that event would push an empty selection to the grid.
            updatingSelection = true;

            Reset();
            Populate();

            // Returns the view to the top after a rebuild.
            if (treeViewHeapTreeView.Items.Count > 0)
            {
                object item = treeViewHeapTreeView.Items[0];
                treeViewHeapTreeView.ScrollIntoView(item);
            }

            updatingSelection = false;
        }

        void Populate()
        {
            TreeBuilder treeBuilder = new TreeBuilder();
            foreach (Mem.MemBlock mb in Mem.memBlocks)
            {
                if (mb.BlockType != (int)Globals.PoolType.Free)
                {
                    // only add blocks that have text because TreeBuilder uses '|' as a path separator
                    string[] path = null;
                    // For example, Text "Render|Mesh" gives the path Render, Mesh and then the
                    // leaf label. Blocks with empty Text get no node and cannot be selected from
                    // the grid.
                    if (mb.Text.Length > 0)
                    {
                        path = String.Concat(mb.Text, '|', TreeBuilder.LeafText(mb)).Split('|');
                    }
                    if (path != null)
                    {
                        treeBuilder.AddNode(path, mb);
                    }
                }
            }

            // Children are sorted before being copied into treeViewData, so the bound collection
            // receives them in the chosen order.
            treeBuilder.Sort(sortOrder);
            treeBuilder.PopulateTreeViewItemsCollection(treeViewData);

        }

        void RebuildAsync()
        {            
            // The menu holding the sort buttons is closed first. The rebuild is queued at
            // Background priority, so it runs on the UI thread after the click has been handled.
            contextMenu_HeapTreeView.IsOpen = false;
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new System.Action(() => { Repopulate(); }));
        }
        private void RadioButton_TreeSort_Size(object sender, RoutedEventArgs e)
        {
            sortOrder = TreeBuilder.TreeSortOrder.Size;
            RebuildAsync();
        }

        private void RadioButton_TreeSort_Allocs(object sender, RoutedEventArgs e)
        {
            sortOrder = TreeBuilder.TreeSortOrder.Allocs;
            RebuildAsync();
        }

        private void RadioButton_TreeSort_Name(object sender, RoutedEventArgs e)
        {
            sortOrder = TreeBuilder.TreeSortOrder.Name;
            RebuildAsync();
        }


        // get all the blocks attached to nodes in the tree
        // without using recursion
        void AddAttachedMemBlocks(TreeBuilder.TreeViewNode tvn, List<Mem.MemBlock> blocks)
        {
            // A depth-first walk with an explicit stack that collects the Block of tvn and of
            // every descendant that has one. If a node and one of its descendants are both
            // selected, the descendant's blocks are added once for each.
            Stack<TreeBuilder.TreeViewNode> stack = new Stack<TreeBuilder.TreeViewNode>();
            stack.Push(tvn);
            while (stack.Count != 0)
            {
                TreeBuilder.TreeViewNode next = stack.Pop();
                foreach (TreeBuilder.TreeViewNode tn in next.Items)
                {
                    stack.Push(tn);
                }
                if (next.Block != null)
                {
                    blocks.Add(next.Block);
                }
            }
        }

        private void treeViewHeapTreeView_SelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            // Ignores selection changes raised by Repopulate or SelectMemBlocks, and by the grid
            // pushing a selection back while this handler runs.
            if (updatingSelection)
            {
                return;
            }

            updatingSelection = true;
            RadTreeListView tree = sender as RadTreeListView;
            if (tree != null)
            {
                List<Mem.MemBlock> selectedBlocks = new List<Mem.MemBlock>(5000);
                foreach (TreeBuilder.TreeViewNode tvn in tree.SelectedItems)
                {
                    if (tvn != null)
                    {
                        AddAttachedMemBlocks(tvn, selectedBlocks);
                    }
                }
                // The grid is found by name on the main window. If it is not there, the selection
                // stays local to the tree.
                UserHeapGridView userHeapGridView = System.Windows.Application.Current.MainWindow.FindName("userHeapGridView") as UserHeapGridView;
                if (userHeapGridView != null)
                {
                    userHeapGridView.UpdateAllSelections(selectedBlocks);
                }
            }
            updatingSelection = false;
        }

        /// <summary>
        /// Selects the leaves of the given blocks, unless the selection came from this tree.
        /// </summary>
        public void SelectMemBlocks(List<Mem.MemBlock>blocks)
        {
            // The flag is already set when the grid calls back during this tree's own
            // SelectionChanged, so the grid's echo is ignored.
            if (updatingSelection)
            {
                return;
            }
            updatingSelection = true;
            treeViewHeapTreeView.SelectedItems.Clear();
            // Returns the nodes holding these blocks, which this method then selects and scrolls
            // to.
            List<TreeBuilder.TreeViewNode> nodes = TreeBuilder.FindBlockNodes(treeViewData, blocks);
            foreach (TreeBuilder.TreeViewNode node in nodes)
            {
                treeViewHeapTreeView.SelectedItems.Add(node);
            }
            if (nodes.Count > 0)
            {
                // Scrolls only to the first match; the others stay selected even when they are off
                // screen.
                treeViewHeapTreeView.ScrollIntoView(nodes[0]);
            }
            updatingSelection = false;
        }

        private void treeViewHeapTreeView_RowIsExpandedChanged(object sender, Telerik.Windows.Controls.GridView.RowEventArgs e)
        {
            // Without Ctrl, only the clicked row expands as usual. With Ctrl, every top-level item
            // is expanded through its full depth.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                var tree = sender as RadTreeListView;
                if (tree != null)
                {
                    // Get the source of the Tree.
                    var source = tree.ItemsSource as ICollection<TreeBuilder.TreeViewNode>;
                    // Iterate through each item in the tree
                    foreach (var item in source)
                    {
                        tree.ExpandHierarchyItem(item);
                    }
                }

            }
        }

    }
}
