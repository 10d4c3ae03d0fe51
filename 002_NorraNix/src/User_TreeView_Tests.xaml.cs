/*
 * Shows the tests and their threads in a tree view and runs the tests from a timer. The
 * constructor starts a DispatcherTimer whose tick handler runs on the UI thread. While the tests
 * collection is playing, each tick steps every runnable thread once and calls EndTests when no
 * thread stepped. The play, pause and stop buttons only change the collection's play state.
 * Right-clicks, keys and the context menu act on the tree's current selection through shared
 * helpers that add, delete, copy, paste and rename items. Selecting an item binds its test to the
 * main window's thread container pane, and drag-and-drop moves are applied to the collection when
 * a drag ends.
 */
using System;
using System.Windows.Controls;
using EDLClassLib;
using Telerik.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media;
using System.Windows.Input;
using Telerik.Windows.Controls.DragDrop;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Forms;

namespace NorraNix
{
    using static TestFramework;

    /// <summary>
    /// Interaction logic for User_TreeView_Tests.xaml
    /// </summary>
    public partial class User_TreeView_Tests : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// The item selected by the last right-click, kept so the next right-click can deselect it
        /// before selecting its own item.
        /// </summary>
        RadTreeViewItem lastRightClickedItem;
        DispatcherTimer dispatcherTimer;
        /// <summary>
        /// The test last bound to the thread container pane, so the pane is rebound only when the
        /// selection moves to a different test.
        /// </summary>
        Test          CurrentTest;

        static User_TreeView_Tests()
        {
            // The class handler is registered once for every RadTreeViewItem in the application,
            // and a right-click goes to the tests control that holds the item.
            EventManager.RegisterClassHandler( typeof( RadTreeViewItem ), UIElement.MouseRightButtonDownEvent, new MouseButtonEventHandler( ( s, e ) =>
            {
                // Items that are not inside a tests control have no owner and are ignored, so tree
                // items elsewhere in the application keep their normal right-click behaviour.
                User_TreeView_Tests owner = ( (RadTreeViewItem)s ).ParentOfType<User_TreeView_Tests>();
                if( owner != null )
                {
                    owner.treeView1_PreviewRightMouseButtonDown( s, e );
                }
            } ), false );
        }

        public User_TreeView_Tests()
        {
            // The timer exists before the XAML loads, so the tick rate control's first value,
            // which can arrive while the XAML loads, sets its interval.
            dispatcherTimer = new DispatcherTimer();

            InitializeComponent();

            // kick off the dispatcher for handling tests

            GC.KeepAlive( dispatcherTimer );
            // The timer runs from construction onward, even when nothing plays; the tick handler
            // checks PlayState itself, so no start or stop of the timer is tied to the play
            // buttons.
            dispatcherTimer.Tick      += dispatcherTimer_Tick;
            dispatcherTimer.Start();
        }

        private void dispatcherTimer_Tick( object sender, EventArgs e )
        {
            // this is called on the UI thread

            if( tests.PlayState == TestCollection.PlayStates.Playing )
            {
                // Stays true only if no thread's Step returned true on this tick. If no thread can
                // run, or there are no tests, it stays true and EndTests is called on the first
                // playing tick.
                bool isFinished = true;

                // step through all tests
                foreach( Test  test in tests.Children )
                {
                    // step through all test threads in the test
                    foreach( TestThread testThread in test.TestThreads.Children )
                    {
                        // check if the thread is done
                        if( testThread.Processor.CanRun )
                        {
                            // Each runnable thread advances by exactly one step per tick. A thread
                            // whose Step returns false gets PostRun(false) at once, while the
                            // others keep going. With two threads, one returning true and one
                            // false, the second is post-run and the test set keeps playing.
                            if( testThread.Processor.Step() == true )
                                isFinished = false;
                            else
                                testThread.Processor.PostRun( false );
                        }
                    }
                }

                // if all steps for all threads are done, the test has ended

                if( isFinished == true )
                    tests.EndTests();
            }
        }

        /// <summary>
        /// Sets the timer interval from the tick rate control, read as seconds.
        /// </summary>
        private void radNumericUpDownTickRate_ValueChanged( object sender, Telerik.Windows.Controls.RadRangeBaseValueChangedEventArgs e )
        {
            // The constructor creates the timer before the XAML loads, so even the first change
            // sets its interval.
            if( dispatcherTimer != null )
            {
                // NewValue is in seconds and becomes milliseconds, truncated to whole milliseconds
                // by the int cast: 0.25 gives 250 ms and 1.5 gives 1500 ms. A null value leaves
                // the interval unchanged.
                if( e.NewValue != null )
                    dispatcherTimer.Interval = new TimeSpan( 0, 0, 0, 0, (int)(e.NewValue*1000) );
            }
        }

        public void Reset()
        {
            // Clearing the tree is left entirely to the shared helper used by the other tree
            // views.
            Global.TreeView_CommonReset( treeView_Tests );
        }

        private void treeView1_Loaded( object sender, RoutedEventArgs e )
        {
            // The shared setup runs first, and the settings after it are specific to the tests
            // tree.
            Global.TreeView_CommonInit( treeView_Tests );

            // drag drop is disabled from the tree view (but works in the script flowchart)

            this.treeView_Tests.AllowDrop = false;

            // The tree shows the tests collection's children directly, so items added to or
            // removed from that collection appear in the tree without further code here.
            this.treeView_Tests.ItemsSource = tests.Children;
            // The drag handlers are added with handledEventsToo set to true, so they still run
            // after the tree has marked the drag events handled.
            this.treeView_Tests.AddHandler( RadDragAndDropManager.DragQueryEvent, new EventHandler<DragDropQueryEventArgs>( this.treeView1_OnDragQuery ), true );
            this.treeView_Tests.AddHandler( RadDragAndDropManager.DropQueryEvent, new EventHandler<DragDropQueryEventArgs>( this.treeView1_OnDropQuery ), true );
        }

        /// <summary>
        /// Walks up the visual ancestors of the element under the mouse and stops at the first Path
        /// it meets.
        /// </summary>
        private void radTreeView_MouseMove( object sender, System.Windows.Input.MouseEventArgs e )
        {
            // detect if the mouse is over a changed icon

            FrameworkElement fe = e.OriginalSource as FrameworkElement;

            if( fe != null )
                while( VisualTreeHelper.GetParent(fe) != null )
                {
                    fe = VisualTreeHelper.GetParent(fe) as FrameworkElement;

                    Path path = fe as Path;
                    if( path != null )
                    {
                        return;
                    }
                }
        }

        /// <summary>
        /// Called from the class handler for any tree item inside this control, with the item as
        /// sender.
        /// </summary>
        private void treeView1_PreviewRightMouseButtonDown( object sender, MouseButtonEventArgs e )
        {
            if( lastRightClickedItem != null )
            {
                // Clears the previous right-click selection so that only the newly clicked item is
                // selected.
                lastRightClickedItem.IsSelected = false;
            }

            RadTreeViewItem rtvi = sender as RadTreeViewItem;
            if( rtvi != null )
            {
                // Selecting and focusing the item makes it the tree's first selected item, which
                // RadContextMenu_Opened and the menu commands read as their target.
                rtvi.IsSelected = true;

                rtvi.Focus();

                lastRightClickedItem = rtvi;

                // Marking the event handled stops the default right-button handling further along
                // the route.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Records that the drag started in the tests tree, and treeView1_OnPreviewDragEnded reads
        /// this back as the source tree.
        /// </summary>
        private void treeView1_OnDragQuery( object sender, DragDropQueryEventArgs e )
        {
            Global.DragSourceTree = TreeSourceFlags.Test;
        }

        private void treeView1_OnDropQuery( object sender, DragDropQueryEventArgs e )
        {
        }

        /// <summary>
        /// Applies a finished drag to the test model and marks it handled, so the tree's own drop
        /// does not run.
        /// </summary>
        private void treeView1_OnPreviewDragEnded( object sender, RadTreeViewDragEndedEventArgs e )
        {
            e.Handled = true;

            object SrcItem = null;
            // Only the first dragged item is used, so a multi-item drag moves one item.
            if( e.DraggedItems.Count > 0 )
                SrcItem = e.DraggedItems[0];

            object DstItem = null;
            if( e.TargetDropItem != null )
                DstItem = e.TargetDropItem.Item;

            // The destination tree is always this tests tree, and the source tree comes from
            // whichever tree last set Global.DragSourceTree.
            OpData opData = new OpData( Global.DragSourceTree, SrcItem, TreeSourceFlags.Test, DstItem, e.DropPosition );

            // A drop onto the dragged item itself within the same tree is ignored.
            if( opData.SrcTree == opData.DstTree && opData.SrcItem == opData.DstItem )
                return;

            switch( opData.SrcTree )
            {
                // Any source tree other than Test is handled like Script, where only a script
                // command instance passes the inner switch, and nothing is then done with it here.
                default:
                case TreeSourceFlags.Script:
                    switch( opData.SrcType )
                    {
                        default:
                        case TreeItemTypeFlags.Folder:          // not used
                        case TreeItemTypeFlags.Unknown:
                            return;
                        case TreeItemTypeFlags.ScriptCmdInstance:
                            break;
                        }

                    break;

                // Moves from the tests tree go to the collection: whole tests through MoveTest,
                // threads through MoveTestThread.
                case TreeSourceFlags.Test:
                    switch( opData.SrcType )
                    {
                        case TreeItemTypeFlags.Test:
                            tests.MoveTest( opData );
                            break;

                        case TreeItemTypeFlags.TestThread:
                            tests.MoveTestThread( opData );

                            // if a new thread is added to a test, auto expand  the branch

                            Test test = opData.DstItem as Test;
                            // The branch is expanded only when the drop target is a Test; a thread
                            // dropped onto another thread leaves the tree as it is.
                            if( test != null )
                                Global.TreeView_ExpandBranch( treeView_Tests, test.Name, expandTest: true );

                            break;
                    }
                    break;
                }
        }
        
        /// <summary>
        /// Keyboard shortcuts for the tests tree. The helpers get the sender, which they cast to
        /// RadTreeView.
        /// </summary>
        private void treeView1_KeyDown( object sender, System.Windows.Input.KeyEventArgs e )
        {
            // Modifiers must equal Control alone, so Ctrl+Shift+C or Ctrl+Alt+C do not copy.
            if( System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.C )
            {
                ImplementCopy( sender );

                e.Handled = true;
            }

            if( System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.V )
            {
                ImplementPaste( sender );

                e.Handled = true;
                return;
            }

            // Shift+Insert is tested before the plain Insert check, which ignores modifiers. In
            // the other order Shift+Insert would add a test instead of a thread.
            if( System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Shift && e.Key == Key.Insert )
            {
                AddNewTestThread( sender );
                e.Handled = true;
                return;
            }

            // Any Insert not caught above, including Ctrl+Insert, adds a test.
            if( e.Key == Key.Insert )
            {
                AddNewTest( sender );
                e.Handled = true;
                return;
            }

            // Delete is matched with any modifiers and asks for confirmation inside
            // DeleteCurrentItem.
            if( e.Key == Key.Delete )
            {
                DeleteCurrentItem( sender );
                e.Handled = true;
            }
        }

        /// <summary>
        /// Rebuilds the menu on every opening to match the first selected item: with nothing
        /// selected it offers a new test and paste; a test adds thread, copy, paste, rename and
        /// delete; a thread offers the same without the new-test entry.
        /// </summary>
        private void RadContextMenu_Opened( object sender, System.Windows.RoutedEventArgs e )
        {
            RadContextMenu rcm = sender as RadContextMenu;
            if( rcm != null )
            {
                // get the item that was right clicked
                RadTreeView tv = treeView_Tests;
                object curSel = null;
                if( tv.SelectedItems.Count > 0 )
                    curSel = tv.SelectedItems[0];

                // Items from the previous opening are cleared first, so entries do not pile up
                // across openings.
                rcm.Items.Clear();

                RadMenuItem mi;

                if( curSel == null )
                {
                    mi = new RadMenuItem();
                    // The underscore marks the access key and the tabs push the shortcut text into
                    // a column.
                    mi.Header = "Add _New Test\tIns";
                    mi.Click += new Telerik.Windows.RadRoutedEventHandler( mi_Click_InsertTest );
                    rcm.Items.Add( mi );

                    mi = new RadMenuItem();
                    mi.IsSeparator = true;
                    rcm.Items.Add( mi );

                    mi = new RadMenuItem();
                    mi.Header = "_Paste\t\tCtrl+V";
                    mi.Click += new Telerik.Windows.RadRoutedEventHandler( mi_Click_Paste_Function );
                    rcm.Items.Add( mi );
                }

                if( curSel is Test )
                {
                    mi = new RadMenuItem();
                    mi.Header = "Add _New Test\t\tIns";
                    mi.Click += new Telerik.Windows.RadRoutedEventHandler( mi_Click_InsertTest );
                    rcm.Items.Add( mi );

                    mi = new RadMenuItem();
                    mi.Header = "Add _New Thread\t\tShift+Ins";
                    mi.Click += new Telerik.Windows.RadRoutedEventHandler( mi_Click_InsertThread );
                    rcm.Items.Add( mi );

                    mi = new RadMenuItem();
                    mi.IsSeparator = true;
                    rcm.Items.Add( mi );

                    mi = new RadMenuItem();
                    mi.Header = "_Copy\t\t\tCtrl+C";
                    mi.Click += new Telerik.Windows.RadRoutedEventHandler( mi_Click_Copy_Function );
                    rcm.Items.Add( mi );

                    mi = new RadMenuItem();
                    mi.Header = "_Paste\t\t\tCtrl+V";
                    mi.Click += new Telerik.Windows.RadRoutedEventHandler( mi_Click_Paste_Function );
                    rcm.Items.Add( mi );

                    mi = new RadMenuItem();
                    mi.IsSeparator = true;
                    rcm.Items.Add( mi );

                    mi = new RadMenuItem();
                    mi.Header = "_Rename\t\t\tF2";
                    mi.Click += new Telerik.Windows.RadRoutedEventHandler( mi_Click_Edit );
                    rcm.Items.Add( mi );

                    mi = new RadMenuItem();
                    mi.IsSeparator = true;
                    rcm.Items.Add( mi );

                    mi = new RadMenuItem();
                    mi.Header = "D_elete\t\t\tDel";
                    mi.Click += new Telerik.Windows.RadRoutedEventHandler( mi_Click_Delete );
                    rcm.Items.Add( mi );
                }

                if( curSel is TestThread )
                {
                    mi = new RadMenuItem();
                    mi.Header = "Add _New Thread\t\tIns";
                    mi.Click += new Telerik.Windows.RadRoutedEventHandler( mi_Click_InsertThread );
                    rcm.Items.Add( mi );

                    mi = new RadMenuItem();
                    mi.IsSeparator = true;
                    rcm.Items.Add( mi );

                    mi = new RadMenuItem();
                    mi.Header = "_Copy\t\t\tCtrl+C";
                    mi.Click += new Telerik.Windows.RadRoutedEventHandler( mi_Click_Copy_Function );
                    rcm.Items.Add( mi );

                    mi = new RadMenuItem();
                    mi.Header = "_Paste\t\t\tCtrl+V";
                    mi.Click += new Telerik.Windows.RadRoutedEventHandler( mi_Click_Paste_Function );
                    rcm.Items.Add( mi );

                    mi = new RadMenuItem();
                    mi.IsSeparator = true;
                    rcm.Items.Add( mi );

                    mi = new RadMenuItem();
                    mi.Header = "_Rename\t\t\tF2";
                    mi.Click += new Telerik.Windows.RadRoutedEventHandler( mi_Click_Edit );
                    rcm.Items.Add( mi );

                    mi = new RadMenuItem();
                    mi.IsSeparator = true;
                    rcm.Items.Add( mi );

                    mi = new RadMenuItem();
                    mi.Header = "D_elete\t\t\tDel";
                    mi.Click += new Telerik.Windows.RadRoutedEventHandler( mi_Click_Delete );
                    rcm.Items.Add( mi );
                }
            }
        }

        /// <summary>
        /// The menu handlers pass the tree instead of the menu item, because the shared helpers
        /// cast their sender to RadTreeView.
        /// </summary>
        private void mi_Click_InsertTest( object sender, Telerik.Windows.RadRoutedEventArgs e )
        {
            RadTreeView tree = treeView_Tests;
            this.AddNewTest( tree );
            e.Handled = true;
        }

        private void mi_Click_InsertThread( object sender, Telerik.Windows.RadRoutedEventArgs e )
        {
            RadTreeView tree = treeView_Tests;
            this.AddNewTestThread( tree );
            e.Handled = true;
        }

        /// <summary>
        /// Unlike the insert, edit and delete handlers, the copy and paste handlers leave the click
        /// event unhandled.
        /// </summary>
        private void mi_Click_Copy_Function( object sender, Telerik.Windows.RadRoutedEventArgs e )
        {
            RadTreeView tree = treeView_Tests;

            this.ImplementCopy( tree );
        }

        private void mi_Click_Paste_Function( object sender, Telerik.Windows.RadRoutedEventArgs e )
        {
            RadTreeView tree = treeView_Tests;

            this.ImplementPaste( tree );
        }

        private void mi_Click_Delete( object sender, Telerik.Windows.RadRoutedEventArgs e )
        {
            RadTreeView tree = treeView_Tests;
            DeleteCurrentItem( tree );
            e.Handled = true;
        }

        /// <summary>
        /// Puts the selected tree item into edit mode for a rename. Nothing happens when there is
        /// no selected container.
        /// </summary>
        private void mi_Click_Edit( object sender, Telerik.Windows.RadRoutedEventArgs e )
        {
            RadTreeView tree = treeView_Tests;
            RadTreeViewItem tvi = tree.SelectedContainer;
            if( tvi != null )
            {
                Action action = () =>
                {
                    tvi.IsInEditMode = true;
                };

                // Edit mode is set through the dispatcher, so it happens after the current click
                // handling has returned rather than inside it.
                Dispatcher.BeginInvoke( DispatcherPriority.Normal, action );
                e.Handled = true;
            }
        }

        private void treeView1_PreviewEditStarted( object sender, RadTreeViewItemEditedEventArgs e )
        {
        }

        /// <summary>
        /// Checks a finished rename against the item's owner: tests are validated by the tests
        /// collection and threads by their parent test.
        /// </summary>
        private void treeView1_PreviewEdited( object sender, RadTreeViewItemEditedEventArgs e )
        {
            RadTreeView tree = treeView_Tests;

            // Starting at true lets any edit through when there is no selected container or the
            // item is neither a Test nor a TestThread.
            bool validName = true;                              // init to valid
            RadTreeViewItem treeViewItem = tree.SelectedContainer;
            if( treeViewItem != null )
            {
                Test test = treeViewItem.Item as Test;
                if( test != null )
                    validName = tests.ValidateEdit( test );

                TestThread testThread = treeViewItem.Item as TestThread;
                if( testThread != null )
                    validName = testThread.ParentTest.ValidateEdit( testThread );
            }

            if( validName == false )
            {
                // A rejected name is reverted with CancelEdit, and the event is marked handled
                // after the warning is shown.
                MyUtils.WarningDialog( "Invalid or duplicate name - reverting edit" );
                treeViewItem.CancelEdit();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Adds a test only when nothing or a test is selected, and returns null when a thread is
        /// selected.
        /// </summary>
        Test AddNewTest( object sender )
        {
            RadTreeView tree = sender as RadTreeView;

            Test test = null;

            object o = Global.GetSelObj( tree );
            if( o == null || o is Test )
            {
                test = tests.AddNew();
                // Each new test starts with one thread, added through the test's own AddNew.
                test.AddNew();

                // The new test's branch is found by its name and expanded, so its first thread is
                // visible.
                Global.TreeView_ExpandBranch( tree, test.Name, expandTest: true );
            }

            return test;
        }

        /// <summary>
        /// Adds a thread to the selected test, or to the parent test of the selected thread. It
        /// returns null and changes nothing when neither is selected.
        /// </summary>
        TestThread AddNewTestThread( object sender )
        {
            RadTreeView tree = sender as RadTreeView;

            object o = Global.GetSelObj(tree);

            Test test = null;
            if( o is Test )
            {
                test = o as Test;
            }
            else if( o is TestThread )
            {
                test = (o as TestThread).ParentTest;
            }

            TestThread tt = null;
            if( test != null )
            {
                tt = test.AddNew();
                Global.TreeView_ExpandBranch( tree, test.Name, expandTest: true );
            }
            return tt;
        }

        /// <summary>
        /// Deletes the selected test or thread after a yes/no warning. A selection can match only
        /// one of the two checks, so the user is asked at most once.
        /// </summary>
        void DeleteCurrentItem( object sender )
        {
            RadTreeView tree = sender as RadTreeView;

            object sel = Global.GetSelObj( tree );

            Test test = sel as Test;
            if( test != null )
            {
                // A test is removed from the tests collection, while a thread is removed from its
                // parent test.
                if( MyUtils.WarningYesNoDialog( "Delete?" ) == MessageBoxResult.Yes )
                    tests.Delete( test );
            }

            TestThread tt = sel as TestThread;
            if( tt != null )
            {
                if( MyUtils.WarningYesNoDialog( "Delete?" ) == MessageBoxResult.Yes )
                    tt.ParentTest.Delete( tt );
            }
        }

        /// <summary>
        /// Places the selected test or thread on the clipboard manager, tagged with its type so
        /// ImplementPaste knows where it may go.
        /// </summary>
        void ImplementCopy( object sender )
        {
            RadTreeView tree = sender as RadTreeView;

            object o = Global.GetSelObj( tree );

            Test test = o as Test;
            if( test != null )
            {
                // The clipboard receives the object returned by ObjectCopier.Clone, not the
                // selected test itself.
                clipboardManager.SetData( ClipboardManager.ClipboardDataType.Test, ObjectCopier.Clone( test ) );
            }

            TestThread tt = o as TestThread;
            if( tt != null )
            {
                clipboardManager.SetData( ClipboardManager.ClipboardDataType.TestThread, ObjectCopier.Clone( tt ) );
            }
        }

        /// <summary>
        /// Pastes from the clipboard manager according to its stored data type; any other type does
        /// nothing.
        /// </summary>
        void ImplementPaste( object sender )
        {
            RadTreeView tree = sender as RadTreeView;

            object o = Global.GetSelObj( tree );

            switch( clipboardManager.DataType )
            {
                default:
                    break;

                case ClipboardManager.ClipboardDataType.Test:
                    Test test = clipboardManager.Data as Test;
                    // A pasted test is added to the tests collection whatever is selected, even
                    // with nothing selected.
                    tests.AddCopy( test );
                    break;

                case ClipboardManager.ClipboardDataType.TestThread:
                    // there are 2 possibilities here, first if the user has selected on a TestThread, and second
                    // if the user has selected on a Test.  Either way, we need to find the test

                    Test bpTest = null;

                    TestThread tt = o as TestThread;
                    if( tt != null )
                    {
                        bpTest = tt.ParentTest;
                    }

                    Test bpt = o as Test;
                    if( bpt != null )
                    {
                        bpTest = bpt;
                    }

                    // With neither a test nor a thread selected there is no test to paste into,
                    // and the copied thread is dropped silently.
                    if( bpTest != null )
                    {
                        TestThread newTt = clipboardManager.Data as TestThread;
                        bpTest.AddCopy( newTt );
                    }
                    break;
            }
        }

        /// <summary>
        /// Keeps the thread container pane showing the test of the current selection and scrolls to
        /// a selected thread.
        /// </summary>
        private void treeView1_SelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            RadTreeView radTreeView = sender as RadTreeView;

            object sel = Global.GetSelObj( radTreeView );

            Test test = null;
            TestThread testThread = null;

            // A selected thread stands for its parent test, so selecting any thread of the current
            // test does not rebind the pane.
            if( sel is TestThread )
            {
                testThread = sel as TestThread;
                test = testThread.ParentTest;
            }
            else if( sel is Test )
            {
                test = sel as Test;
            }

            if( test != null )
            {
                // Rebinding happens only when the test changes. A selection that is neither test
                // nor thread leaves CurrentTest and the pane unchanged.
                if( CurrentTest != test  )
                {
                    CurrentTest = test;

                    // bind the selected test to the data context of the threadContainer pane
                    var rp = System.Windows.Application.Current.MainWindow.FindName( "radPane_ThreadContainer" ) as RadPane;
                    // If the main window has no pane by that name, CurrentTest is still updated
                    // but nothing is bound.
                    if( rp != null )
                    {
                        rp.DataContext = test;

                        User_ThreadContainer utc = test.UIControl as User_ThreadContainer;

                        if( utc != null )
                            utc.SetItemsSource( test );
                    }
                }

                // this is a hack, since the threadContainer may not be visible, the call to BringIntoView()
                // will cause the container to scroll its contents out of view

                if( testThread != null )
                {
                    // Runs on every thread selection, even within the same test, so the container
                    // scrolls to that thread.
                    User_ThreadContainer utc = test.UIControl as User_ThreadContainer;

                    if( utc != null )
                        utc.BringIntoView( testThread );
                }
            }
        }

        /// <summary>
        /// Play starts a stopped run from index 0 only if the collection reports it runnable, and
        /// resumes a paused one; it does nothing while playing. The timer tick then does the
        /// stepping.
        /// </summary>
        private void Button_Click_Play( object sender, System.Windows.RoutedEventArgs e )
        {
            switch( tests.PlayState )
            {
                default:
                    break;

                case TestCollection.PlayStates.Stopped:
                    if( tests.IsRunnable() == true )
                        tests.StartTests(0);
                    break;

                case TestCollection.PlayStates.Paused:
                    tests.ResumeTests();
                    break;

                case TestCollection.PlayStates.Playing:
                    break;
            }
        }

        /// <summary>
        /// Pause takes effect only while playing, and Stop only while playing or paused, so
        /// pressing these buttons in other states does nothing.
        /// </summary>
        private void Button_Click_Pause( object sender, System.Windows.RoutedEventArgs e )
        {
            TestCollection.PlayStates ps = tests.PlayState;
            if( ps == TestCollection.PlayStates.Playing )
                tests.PauseTests();
        }

        private void Button_Click_Stop( object sender, System.Windows.RoutedEventArgs e )
        {
            switch( tests.PlayState )
            {
                case TestCollection.PlayStates.Playing:
                case TestCollection.PlayStates.Paused:
                    tests.StopTests();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Picks the base directory for log files, starting the browser at the current LogPath.
        /// </summary>
        private void Button_Click_LogDir( object sender, System.Windows.RoutedEventArgs e )
        {
            System.Windows.Controls.Button but = sender as System.Windows.Controls.Button;

            if( but != null )
            {
                // The collection is taken from the button's DataContext; this local hides the
                // class-level tests inside the method.
                TestCollection tests = but.DataContext as TestCollection;
                if( tests != null )
                {
                    FolderBrowserDialog fbd = new FolderBrowserDialog();

                    fbd.SelectedPath = tests.LogPath;

                    fbd.ShowNewFolderButton = true;

                    fbd.Description = "Select base directory for log files";

                    DialogResult result = fbd.ShowDialog();

                    // Only an OK result writes the path back, so cancelling keeps the old LogPath.
                    if( result == System.Windows.Forms.DialogResult.OK )
                    {
                        // result is moved to the UI via the binding to tests.LogPath
                        tests.LogPath = fbd.SelectedPath;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the project picker over the projects listed by a new UIDProjects instance, or
        /// warns when that list is empty.
        /// </summary>
        private void Button_Click_UIDDbase( object sender, System.Windows.RoutedEventArgs e )
        {
            System.Windows.Controls.Button but = sender as System.Windows.Controls.Button;

            if( but != null )
            {
                TestCollection tests = but.DataContext as TestCollection;
                if( tests != null )
                {
                    UIDProjects uIDProjects = new UIDProjects();

                    if( uIDProjects.Projects.Count > 0 )
                    {
                        Window_UIDProjectPicker f = new Window_UIDProjectPicker();
                        f.listView1.ItemsSource = uIDProjects.Projects;
                        // The picker is shown modally, and nothing is read back from it here.
                        f.ShowDialog();
                    }
                    else
                        MyUtils.WarningDialog( "Unable to build list of projects from master project file on server" );
                }
            }
        }
    }
}
