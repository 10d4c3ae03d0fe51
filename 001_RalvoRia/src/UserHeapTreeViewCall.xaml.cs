/*
 * Shows non-free memory blocks as a call tree that TreeBuilder builds from each block's callstack
 * plus a leaf entry. The sort radio buttons and the caller-order checkbox change a setting and
 * queue a full rebuild on the dispatcher. Selection flows both ways with the grid view: selecting
 * tree nodes pushes their blocks to UserHeapGridView, and SelectMemBlocks selects matching nodes
 * here. The updatingSelection flag stops each side from re-entering the other.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;
using EDLClassLib;

namespace RalvoRia
{
    /// <summary>
    /// Interaction logic for UserHeapTreeViewCall.xaml
    /// </summary>
    public partial class UserHeapTreeViewCall : UserControl
    {
		private bool? callstackFirstCallerFirst = true;

		private AddRangeObservableCollection<TreeBuilder.TreeViewNode> treeViewData = new AddRangeObservableCollection<TreeBuilder.TreeViewNode>();

		public UserHeapTreeViewCall()
		{
			TextOptions.SetTextFormattingMode(this, TextFormattingMode.Display);
			InitializeComponent();
			treeViewHeapTreeViewCalls.ItemsSource = treeViewData;
		}

		public void Reset()
		{
			treeViewData.Clear();
			treeViewHeapTreeViewCalls.SelectedItems.Clear();
			treeViewHeapTreeViewCalls.FilterDescriptors.Clear();
			treeViewHeapTreeViewCalls.GroupDescriptors.Clear();
			treeViewHeapTreeViewCalls.SortDescriptors.Clear();
		}

		/// <summary>
		/// updatingSelection stays set across the clear and refill, so selection changes raised
		/// while rows are removed or added are ignored rather than sent to the grid view.
		/// </summary>
		public void Repopulate()
		{
			updatingSelection = true;
			Reset();
			Populate();

			if (treeViewHeapTreeViewCalls.Items.Count > 0)
			{
				treeViewHeapTreeViewCalls.ScrollIntoView(treeViewHeapTreeViewCalls.Items[0]);
			}
			updatingSelection = false;
		}

		private TreeBuilder.TreeSortOrder sortOrder;

		/// <summary>
		/// A fresh TreeBuilder is filled with one path per block, sorted, then copied into
		/// treeViewData, which Reset has just emptied.
		/// </summary>
		private void Populate()
		{
			TreeBuilder treeBuilder = new TreeBuilder();

			foreach (Mem.MemBlock block in Mem.memBlocks)
			{
				if (block.BlockType == Mem.MemBlock.MemType.Free)
					continue;

				// Get length of callstack

				string[] callstack = null;
				// Blocks with a null or empty callstack get no path and do not appear in the tree.
				if (block.Callstack != null)
				{
					int callstackLen = block.Callstack.Length;
					if (callstackLen > 0)
					{
						// One extra slot holds the leaf text as the last element. When
						// callstackFirstCallerFirst is true the stored order is reversed, so [a,
						// b, c] becomes [c, b, a, leaf]; false or null keeps [a, b, c, leaf].
						callstack = new string[callstackLen + 1];

						// Concat callstack + leaf text
						if ((callstackFirstCallerFirst ?? false) == true)
						{
							for (int i = callstackLen - 1; i >= 0; i--)
								callstack[callstackLen - 1 - i] = block.Callstack[i];
						}
						else
						{
							for (int i = 0; i < callstackLen; i++)
								callstack[i] = block.Callstack[i];
						}
						callstack[callstackLen] = TreeBuilder.LeafText(block);
					}

					if (callstack != null)
					{
						treeBuilder.AddNode(callstack, block);
					}
				}
			}

			treeBuilder.Sort(sortOrder);

			treeBuilder.PopulateTreeViewItemsCollection(treeViewData);
		}

		private void RebuildAsync()
		{
			contextMenu_HeapTreeViewCalls.IsOpen = false;
			// Background priority runs Repopulate after the current input handling. Each queued
			// rebuild reads sortOrder and callstackFirstCallerFirst when it runs, so several quick
			// clicks all build with the latest settings.
			this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => { this.Repopulate(); }));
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

		private void CheckBox_Checked(object sender, RoutedEventArgs e)
		{
			callstackFirstCallerFirst = true;
			RebuildAsync();
		}

		private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
		{
			callstackFirstCallerFirst = false;
			RebuildAsync();
		}

		/// <summary>
		/// Walks the subtree under tvn with an explicit stack and adds the block of every node that
		/// has one, tvn included; the order follows the stack, not the tree's display order.
		/// </summary>
		private void AddAttachedMemBlocks(TreeBuilder.TreeViewNode tvn, List<Mem.MemBlock> blocks)
		{
			Stack<TreeBuilder.TreeViewNode> stack = new Stack<TreeBuilder.TreeViewNode>();
			stack.Push(tvn);

			while (stack.Count > 0)
			{
				TreeBuilder.TreeViewNode node = stack.Pop();

				foreach (TreeBuilder.TreeViewNode childNode in node.Items)
				{
					stack.Push(childNode);
				}

				Mem.MemBlock block = node.Block;
				if (block != null)
				{
					blocks.Add(block);
				}
			}
		}

		private bool updatingSelection;

		private void treeViewHeapTreeViewCalls_SelectionChanged(object sender, Telerik.Windows.Controls.SelectionChangeEventArgs e)
		{
			if (updatingSelection)
			{
				return;
			}

			// Set before the grid update, so a call back into SelectMemBlocks while it runs
			// returns at once.
			updatingSelection = true;

			RadTreeListView treeView = sender as RadTreeListView;
			if (treeView != null)
			{
				List<Mem.MemBlock> blocks = new List<Mem.MemBlock>(5000);
				foreach (TreeBuilder.TreeViewNode node in treeView.SelectedItems)
				{
					if (node != null)
					{
						AddAttachedMemBlocks(node, blocks);
					}
				}

				// The grid is looked up by name on the main window each time; if it is not found,
				// the gathered blocks are not passed on.
				UserHeapGridView userHeapGridView = Application.Current.MainWindow.FindName("userHeapGridView") as UserHeapGridView;
				if (userHeapGridView != null)
				{
					userHeapGridView.UpdateAllSelections(blocks);
				}
			}

			updatingSelection = false;
		}

		/// <summary>
		/// Selects the leaves of the given blocks, unless the selection came from this tree.
		/// </summary>
		public void SelectMemBlocks(List<Mem.MemBlock> blocks)
		{
			if (updatingSelection)
			{
				return;
			}
			// The flag makes the SelectionChanged events raised by clearing and adding items
			// return early, so the grid view is not updated again.
			updatingSelection = true;
			treeViewHeapTreeViewCalls.SelectedItems.Clear();
			List<TreeBuilder.TreeViewNode> nodes = TreeBuilder.FindBlockNodes(treeViewData, blocks);
			foreach (TreeBuilder.TreeViewNode node in nodes)
			{
				treeViewHeapTreeViewCalls.SelectedItems.Add(node);
			}
			if (nodes.Count > 0)
			{
				treeViewHeapTreeViewCalls.ScrollIntoView(nodes[0]);
			}
			updatingSelection = false;
		}

		private void treeViewHeapTreeViewCalls_RowIsExpandedChanged(object sender, Telerik.Windows.Controls.GridView.RowEventArgs e)
		{
			// Holding Ctrl while a row is expanded or collapsed expands the full hierarchy under
			// every root node, not just the clicked row.
			if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
			{
				RadTreeListView tree = sender as RadTreeListView;
				if (tree != null)
				{
					ICollection<TreeBuilder.TreeViewNode> rootNodes = tree.ItemsSource as ICollection<TreeBuilder.TreeViewNode>;
					foreach (TreeBuilder.TreeViewNode rootNode in rootNodes)
					{
						tree.ExpandHierarchyItem(rootNode);
					}
				}
			}
		}
	}
}
