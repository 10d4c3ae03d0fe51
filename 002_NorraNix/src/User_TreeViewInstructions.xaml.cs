/*
 * Shows the instruction library read-only, fully expanded, from
 * TestFramework.instructionCategoryCollection, as the source for dragging or copying instructions
 * into a thread tree. It refuses every drop on itself. Its drag query marks the library as source
 * and refuses any payload holding a non-Instruction object, which keeps categories from being
 * dragged. Copy puts an editable clone on the shared clipboard, which the thread view pastes.
 */
using EDL = EDLClassLib.Logging.Log;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Input;
using EDLClassLib;
using Telerik.Windows.Controls.DragDrop;
using static NorraNix.TestFramework;

namespace NorraNix
{
  public partial class User_TreeViewInstructions : UserControl
  {
    /// <summary>
    /// Per-control memory of the right-clicked item, which is deselected on the next right-click.
    /// </summary>
    RadTreeViewItem lastRightClickedItem = null;

    static User_TreeViewInstructions()
    {
      // Registered class-wide once, like the thread tree's handler; a right-click goes to the
      // library control that holds the item.
      EventManager.RegisterClassHandler(typeof(RadTreeViewItem), MouseRightButtonDownEvent, new MouseButtonEventHandler((s, e) =>
      {
        User_TreeViewInstructions owner = ((RadTreeViewItem)s).ParentOfType<User_TreeViewInstructions>();
        if (owner != null)
          owner.treeView1_PreviewRightMouseButtonDown(s, e);
      }));
    }

    public User_TreeViewInstructions()
    {
      InitializeComponent();
    }

    public void Reset()
    {
      RadTreeView rtv = this.treeView_Instructions;
      Global.TreeView_CommonReset(rtv);
    }

    private void treeView1_Loaded(object sender, RoutedEventArgs e)
    {
      RadTreeView rtv = this.treeView_Instructions;
      Global.TreeView_CommonInit(rtv);
      rtv.IsEditable = false;
      rtv.AllowDrop = false;
      // The tree binds directly to the shared category collection, so changes to that collection
      // appear here.
      rtv.ItemsSource = TestFramework.instructionCategoryCollection;


      // Passing true registers these handlers so they run even when the events are already
      // handled.
      rtv.AddHandler(RadDragAndDropManager.DragQueryEvent, new EventHandler<DragDropQueryEventArgs>(treeView1OnDragQuery), true);
      rtv.AddHandler(RadDragAndDropManager.DropQueryEvent, new EventHandler<DragDropQueryEventArgs>(treeView1OnDropQuery), true);
      rtv.ExpandAll();

    }


    /// <summary>
    /// Same selection behaviour as in the thread view. sender is always a RadTreeViewItem because
    /// the class handler calls this method.
    /// </summary>
    private void treeView1_PreviewRightMouseButtonDown(object sender, MouseButtonEventArgs e)
    {
      if (lastRightClickedItem != null)
        lastRightClickedItem.IsSelected = false;

      RadTreeViewItem rtvi = sender as RadTreeViewItem;

      rtvi.IsSelected = true;
      rtvi.Focus();
      lastRightClickedItem = rtvi;

      e.Handled = true;
    }



    private void treeView1OnDragQuery(object sender, Telerik.Windows.Controls.DragDrop.DragDropQueryEventArgs e)
    {
      Global.DragSourceTree = TreeSourceFlags.Instruction;
      
      // Refuses the drag at the first payload object that is not an Instruction; otherwise
      // QueryResult is left unchanged.
      foreach (object obj in e.Options.Payload as Collection<object>)
      {
        Instruction ins = obj as Instruction;
        if (ins == null)
        {
          e.QueryResult = false;
          break;
        }
      }
    }

    private void treeView1OnDropQuery(object sender, Telerik.Windows.Controls.DragDrop.DragDropQueryEventArgs e)
    {
      // Refusing every drop query keeps items from being dropped onto the library.
      e.QueryResult = false;
    }

    private void treeView1OnPreviewDragEnded(object sender, RadTreeViewDragEndedEventArgs e)
    {
      // Marked handled so the library tree makes no change to its own items when a drag ends.
      e.Handled = true;
    }

    private void treeView1_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
      // Only Ctrl+C is handled, since the library offers no paste or delete.
      if ((Keyboard.Modifiers == ModifierKeys.Control) && (e.Key == Key.C))
      {
        ImplementCopy(sender);
        e.Handled = true;
      }
    }

    private void RadContextMenu_Opened(object sender, RoutedEventArgs e)
    {
      RadContextMenu rcm = sender as RadContextMenu;
      if (rcm != null)
      {
        RadTreeView rtv = this.treeView_Instructions;
        object obj = null;
        if (rtv.SelectedItems.Count != 0)
          obj = rtv.SelectedItems[0];

        rcm.Items.Clear();

        // Only a selected Instruction gets a menu entry, Copy; selecting a category leaves the
        // menu empty.
        if (obj as Instruction != null)
        {
          RadMenuItem rmi;
          rmi = new RadMenuItem();
          rmi.Header = "_Copy\tCtrl+C";
          rmi.Click += new RadRoutedEventHandler(mi_Click_Copy_Function);
          rcm.Items.Add(rmi);
        }
      }
    }
    private void mi_Click_Copy_Function(object sender, RadRoutedEventArgs e)
    {
      RadTreeView rtv = this.treeView_Instructions;
      ImplementCopy(rtv);
    }
    private void ImplementCopy(object sender)
    {
      RadTreeView rtv = sender as RadTreeView;
      object obj = Global.GetSelObj(rtv);
      Instruction ins = obj as Instruction;
      if (ins != null)
      {
        Instruction ins2 = ins.Clone();
        // Unlike a copy taken from the thread view, the clone has IsEditable set to true before it
        // goes on the clipboard.
        ins2.IsEditable = true;
        TestFramework.clipboardManager.SetData(ClipboardManager.ClipboardDataType.Instruction, ins2);
      }
    }
  }
}
