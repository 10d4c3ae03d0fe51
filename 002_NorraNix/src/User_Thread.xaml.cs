/*
 * Shows one TestThread's instructions in a tree, with a log box beside it whose lines are coloured
 * by log level. On load the control registers itself as the thread's UIControl. Instructions are
 * added by dragging from the library tree or pasting from the shared clipboardManager, reordered
 * by dragging within this tree, and removed by Delete or the context menu. A right-click first
 * selects the item under the pointer, and the context menu is rebuilt from that selection each
 * time it opens. Keyboard and menu commands share the same helpers, which take the tree as sender.
 */
using EDL = EDLClassLib.Logging.Log;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Input;
using EDLClassLib;
using Telerik.Windows.Controls.DragDrop;
using static NorraNix.TestFramework;
using NLog;
using System.Data.SqlTypes;



namespace NorraNix
{
  /// <summary>
  /// Interaction logic for User_Thread.xaml
  /// </summary>
  public partial class User_Thread : UserControl
  {
    /// <summary>
    /// Remembered per control so the next right-click can deselect it before selecting the new
    /// item.
    /// </summary>
    RadTreeViewItem lastRightClickedItem = null;

    static User_Thread()
    {
      // One class-wide registration for all thread views; a right-click goes to the view that
      // holds the item, and items of other trees are left to their own controls.
      EventManager.RegisterClassHandler(typeof(RadTreeViewItem), MouseRightButtonDownEvent, new MouseButtonEventHandler((s, e) =>
      {
        User_Thread owner = ((RadTreeViewItem)s).ParentOfType<User_Thread>();
        if (owner != null)
          owner.treeView1_PreviewRightMouseButtonDown(s, e);
      }));
    }

    public User_Thread()
    {
      InitializeComponent();
    }

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
      // Requires DataContext to be a TestThread; any other value leaves t null and the assignment
      // throws.
      TestThread t = DataContext as TestThread;
      t.UIControl = this;
    }

    public void Reset()
    {
      RadTreeView tv = this.treeView_TestThread;
      Global.TreeView_CommonReset(tv);
    }

    public void LogMessage(string message, LogLevel level)
    {
      RichTextBox rtb = this.richTextBox_Log;
      if (rtb != null)
      {
        TextPointer tp = rtb.Document.ContentEnd;
        // The empty range at ContentEnd inserts the text at the end of the document, and the
        // colour applies only to this new range, with "\r" ending the line.
        TextRange tr = new TextRange(tp, tp); tr.Text = message + "\r";
        tr.ApplyPropertyValue(TextElement.ForegroundProperty, Log.TextColour(level));
        rtb.ScrollToEnd();
      }
    }


    private void treeView1_Loaded(object sender, RoutedEventArgs e)
    {
      RadTreeView rtv = this.treeView_TestThread;
      // Editing and AllowDrop are switched off after the common setup. Drops are instead handled
      // in the PreviewDragEnded handler below.
      Global.TreeView_CommonInit(rtv);
      rtv.IsEditable = false;
      rtv.AllowDrop = false;

      // Passing true registers these handlers so they run even for events already marked handled.
      rtv.AddHandler(RadDragAndDropManager.DragQueryEvent, new EventHandler<DragDropQueryEventArgs>(treeView1_OnDragQuery), true);
      rtv.AddHandler(RadDragAndDropManager.DropQueryEvent, new EventHandler<DragDropQueryEventArgs>(treeView1_OnDropQuery), true);

    }


    /// <summary>
    /// Reached only through the class handler, so sender is always a RadTreeViewItem. Marking the
    /// event handled stops further processing of the right-click.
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


    /// <summary>
    /// Marks the drag as handled while keyboard focus is in an ExtendedTextBox, such as an item's
    /// edit box.
    /// </summary>
    private void treeView1_PreviewDragStarted(object sender, RadTreeViewDragEventArgs e)
    {
      object obj = Keyboard.FocusedElement;
      if ((obj as Telerik.Windows.Controls.MaskedTextBox.ExtendedTextBox) != null)
      {
        e.Handled = true;
      }
    }

    private void treeView1_OnDragQuery(object sender, Telerik.Windows.Controls.DragDrop.DragDropQueryEventArgs e)
    {
      // Records this tree as the drag source for whichever tree's drag-end handler reads it.
      Global.DragSourceTree = TreeSourceFlags.TestThread;
    }

    private void treeView1_OnDropQuery(object sender, Telerik.Windows.Controls.DragDrop.DragDropQueryEventArgs e)
    {
    }

    private void treeView1_OnPreviewDragEnded(object sender, RadTreeViewDragEndedEventArgs e)
    {
      // Marked handled so the tree does not rearrange its items itself; the change goes through
      // TestThread instead. Only the first dragged item is used, and dst stays null when the drop
      // is not on an item.
      e.Handled = true;
      object src = null;
      if (e.DraggedItems.Count != 0)
      {
        src = e.DraggedItems[0];
      }
      object dst = null;
      if (e.TargetDropItem != null)
      {
        dst = e.TargetDropItem.Item;
      }

      OpData opd = new OpData(Global.DragSourceTree, src, TreeSourceFlags.TestThread, dst, e.DropPosition);
      
      // Dropping an item onto itself within this tree, for example, matches both tests and does
      // nothing.
      if ((opd.SrcTree == opd.DstTree) && (opd.SrcItem == opd.DstItem))
        return; //No Change

      // Only drags from the library tree or this tree are accepted, and the dragged item must be
      // an Instruction as reported by OpData. A library source adds a new instruction, while this
      // tree as source moves one.
      if ((opd.SrcTree != TreeSourceFlags.Instruction) && (opd.SrcTree != TreeSourceFlags.TestThread))
        return; //Invalid operation
      if (opd.SrcType != TreeItemTypeFlags.Instruction)
        return; //Invalid types
      RadTreeView rtv = this.treeView_TestThread;

      TestThread tt = rtv.DataContext as TestThread;
      switch (opd.SrcTree)
      {
        case TreeSourceFlags.Instruction:
          tt.AddNewInstruction(opd);
          break;
        case TreeSourceFlags.TestThread:
          tt.MoveInstruction(opd);
          break;
      }
    }
    private void treeView1_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
      // The modifier test requires Control alone, so Ctrl+Shift+C does not copy; Delete, by
      // contrast, is checked without any modifier.
      if ((Keyboard.Modifiers == ModifierKeys.Control) && (e.Key == Key.C))
      {
        ImplementCopy(sender);
        e.Handled = true;
      }

      if ((Keyboard.Modifiers == ModifierKeys.Control) && (e.Key == Key.V))
      {
        ImplementPaste(sender);
        e.Handled = true;
      }

      if (e.Key == Key.Delete)
      {
        DeleteCurrentItem(sender);
        e.Handled = true;
      }

    }


    /// <summary>
    /// With nothing selected the menu offers only Paste. With an Instruction selected it offers
    /// Copy, Paste, a separator and Delete. Any other selected type leaves the menu empty.
    /// </summary>
    private void RadContextMenu_Opened(object sender, RoutedEventArgs e)
    {
      RadContextMenu rcm = sender as RadContextMenu;
      if (rcm != null)
      {
        RadTreeView rtv = this.treeView_TestThread;
        object obj = null;
        if (rtv.SelectedItems.Count != 0)
          obj = rtv.SelectedItems[0];

        rcm.Items.Clear();

        RadMenuItem rmi;
        if (obj == null)
        {
          rmi = new RadMenuItem();
          rmi.Header = "_Paste\t\t\tCtrl+V";
          rmi.Click += new RadRoutedEventHandler(mi_Click_Paste_Function);
          rcm.Items.Add(rmi);
        }

        if (obj as Instruction != null)
        {
          rmi = new RadMenuItem();
          rmi.Header = "_Copy\t\t\tCtrl+C";
          rmi.Click += new RadRoutedEventHandler(mi_Click_Copy_Function);
          rcm.Items.Add(rmi);
          rmi = new RadMenuItem();
          rmi.Header = "_Paste\t\t\tCtrl+V";
          rmi.Click += new RadRoutedEventHandler(mi_Click_Paste_Function);
          rcm.Items.Add(rmi);
          rmi = new RadMenuItem();
          rmi.IsSeparator = true;
          rcm.Items.Add(rmi);
          rmi = new RadMenuItem();
          rmi.Header = "D_elete\t\t\tDel";
          rmi.Click += new RadRoutedEventHandler(mi_Click_Delete);
          rcm.Items.Add(rmi);
        }
      }
    }
    private void mi_Click_Copy_Function(object sender, RadRoutedEventArgs e)
    {
      RadTreeView rtv = this.treeView_TestThread;
      // The helpers read the tree from sender, so menu clicks pass the tree rather than the menu
      // item.
      ImplementCopy(rtv);
    }


    private void mi_Click_Paste_Function(object sender, RadRoutedEventArgs e)
    {
      RadTreeView rtv = this.treeView_TestThread;
      ImplementPaste(rtv);
    }


    private void mi_Click_Delete(object sender, RadRoutedEventArgs e)
    {
      RadTreeView rtv = this.treeView_TestThread;
      DeleteCurrentItem(rtv);
      e.Handled = true;
    }

    /// <summary>
    /// Does nothing unless an Instruction is selected. It removes that instruction from the
    /// thread's Children only after the user answers Yes.
    /// </summary>
    private void DeleteCurrentItem(object sender)
    {
      RadTreeView rtv = sender as RadTreeView;
      object obj = Global.GetSelObj(rtv);
      Instruction ins = obj as Instruction;
      if (ins != null)
      {
        if (MyUtils.WarningYesNoDialog("Delete?") == MessageBoxResult.Yes)
        {
          TestThread tt = rtv.DataContext as TestThread;
          tt.Children.Remove(ins);
        }
      }

    }

    private void ImplementCopy(object sender)
    {
      RadTreeView rtv = sender as RadTreeView;
      object obj = Global.GetSelObj(rtv);
      Instruction ins = obj as Instruction;
      if (ins != null)
      {
        // Stores the result of Clone rather than the selected instance itself.
        TestFramework.clipboardManager.SetData(ClipboardManager.ClipboardDataType.Instruction, ins.Clone()); 
      }
    }
    /// <summary>
    /// Appends at the end of Children whatever the selection is, adding a fresh Clone result on
    /// each paste. Clipboard contents of any other type are ignored.
    /// </summary>
    private void ImplementPaste(object sender)
    {
      RadTreeView rtv = sender as RadTreeView;
      object obj = Global.GetSelObj(rtv);
      switch (TestFramework.clipboardManager.DataType)
      {
        case ClipboardManager.ClipboardDataType.Instruction:
          Instruction cbInstruction = TestFramework.clipboardManager.Data as Instruction;
          TestThread tt = rtv.DataContext as TestThread;
          tt.Children.Add(cbInstruction.Clone());
          break;
        default:
          break;
      }
    }
  }

}
