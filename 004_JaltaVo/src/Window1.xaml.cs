/*
 * Loads a .piw capture and displays it. The capture's text lines are parsed into frames of batches
 * and commands, held in static collections. A BackgroundWorker then queues thread-pool jobs that
 * decode texture mips and EFB colour and depth dumps from .dat files into image files. It polls
 * counters guarded by jobsLock until every job has reported, and then EndLoading binds the
 * collections to the batch tree, texture list, state tree and batch-time chart on the UI thread.
 * Selecting a batch resolves graphics state, shows the nearest earlier EFB image and updates
 * texture slots.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Navigation;
using Microsoft.Win32;
using Microsoft.Windows.Controls;
using Swizzler;

using EDLClassLib;
using UserControls;
using System.Threading;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace JaltaVo
{
    public partial class Window1 : Window
    {
        /// <summary>
        /// Static setters for the status bar controls, reached through the application's main
        /// window so any code can update them without a Window1 reference. Like any WPF control
        /// access they have to run on the UI thread, which holds for FileOpenFunc, EndLoading and
        /// the worker's ProgressChanged handler.
        /// </summary>
        public class StatusBarManager
        {
            public static void SetCaptureText(string text) { ((Window1)Application.Current.MainWindow).statusText1.Text = text; }
            public static void SetFrameText(string text) { ((Window1)Application.Current.MainWindow).statusFrame1.Text = text; }
            public static void SetBatchText(string text) { ((Window1)Application.Current.MainWindow).statusBatch1.Text = text; }
            public static void SetTextureText(string text) { ((Window1)Application.Current.MainWindow).statusTexture1.Text = text; }

            public static void ShowProgress1(Visibility visibility) { ((Window1)Application.Current.MainWindow).statusProgress1.Visibility = visibility; }
            public static void SetProgress1(double value) { ((Window1)Application.Current.MainWindow).statusProgress1.Value = value; }
        }


        /// <summary>
        /// Created anew by each FileOpenFunc call. Its DoWork sets up the decode jobs off the UI
        /// thread, and its IsBusy flag is what stops a second capture from being opened while one
        /// is still loading.
        /// </summary>
        private BackgroundWorker worker1;

        /// <summary>
        /// Both are set by FileOpenFunc before the worker starts, and read by the job-creation
        /// methods on the worker thread.
        /// </summary>
        private string captureFileName;
        private bool useLoadCache;
        /// <summary>
        /// When true, image files that exist and are newer than their .dat source are kept instead
        /// of being decoded again.
        /// </summary>
        private bool UseLoadCache
        {
            get { return useLoadCache; }
        }

        /// <summary>
        /// The collections are static so other classes can reach them through the public static
        /// properties below; FileOpenFunc resets them before each capture is parsed.
        /// </summary>
        private static BitmapCollectionManager bitmapCollection = new BitmapCollectionManager();
        
        private static BatchTimeManager batchTimeCollection = new BatchTimeManager();

        private static FrameCollectionManager frameCollection = new FrameCollectionManager();

        private static TextureCollectionManager textureCollection = new TextureCollectionManager();

        private static TextureSlotsManager textureSlots = new TextureSlotsManager();

        private static GeometryCollectionManager geometryCollection = new GeometryCollectionManager();


        #region Jobs support

        /// <summary>
        /// Guards the three done counters and the progress report, since pool threads finish jobs
        /// concurrently and each one raises a counter and then reads all six counters.
        /// </summary>
        object jobsLock = new object();

        private int textureJobsToDo;
        private int textureJobsDone;

        /// <summary>
        /// Depth-image job state. efbZFileNames lists one frame's depth dumps in command order,
        /// efbZJobInd is the next entry a job will take, and efbDeltaZRawImage is the buffer
        /// successive jobs unpack into, so each unpack starts from what the previous one left
        /// there.
        /// </summary>
        private int efbZJobsToDo;
        private int efbZJobsDone;
        private int efbZJobInd;
        private byte[] efbDeltaZRawImage;
        private List<string> efbZFileNames;

        /// <summary>
        /// Colour-image job state, used the same way as the depth fields above; both sets are
        /// rebuilt for each frame whose images have to be recreated.
        /// </summary>
        private int efbJobsToDo;
        private int efbJobsDone;
        private byte[] efbDeltaRawImage;
        private int efbJobInd;
        private List<string> efbFileNames;

        /// <summary>
        /// Describes one mip decode: the .dat holding all of a texture's mips, the picture file to
        /// write, this mip's format and size, and the byte range MipStart to MipStart + MipSize
        /// where it lies in the .dat.
        /// </summary>
        private class TextureJobInfo
        {
            private string datFileName;
            private string picFileName;
            private GXTexFmt mipFormat;
            private int mipWidth;
            private int mipHeight;
            private int mipStart;
            private int mipSize;
            public TextureJobInfo(string datFileName, string picFileName, GXTexFmt mipFormat, int mipWidth, int mipHeight, int mipStart, int mipSize)
            {
                this.datFileName = datFileName;
                this.picFileName = picFileName;
                this.mipFormat = mipFormat;
                this.mipWidth = mipWidth;
                this.mipHeight = mipHeight;
                this.mipStart = mipStart;
                this.mipSize = mipSize;
            }
            public string DatFileName { get { return datFileName; } }
            public string PicFileName { get { return picFileName; } }
            public GXTexFmt MipFormat { get { return mipFormat; } }
            public int MipWidth { get { return mipWidth; } }
            public int MipHeight { get { return mipHeight; } }
            public int MipStart { get { return mipStart; } }
            public int MipSize { get { return mipSize; } }
        }

        /// <summary>
        /// Called at the start of the worker before any job is queued, so counts left from a
        /// previous capture cannot make JobsAllDone or JobsProgress misread the new load.
        /// </summary>
        private void JobsInit()
        {
            efbJobsToDo = 0;
            efbJobsDone = 0;

            efbZJobsToDo = 0;
            efbZJobsDone = 0;

            textureJobsToDo = 0;
            textureJobsDone = 0;
        }

        /// <summary>
        /// With nothing queued all six counters stay zero and this is true at once, so a capture
        /// whose images are all reused from the cache finishes immediately.
        /// </summary>
        private bool JobsAllDone()
        {
            return (efbJobsDone == efbJobsToDo && efbZJobsDone == efbZJobsToDo && textureJobsDone == textureJobsToDo);
        }

        /// <summary>
        /// Percentage of all queued jobs finished across the three kinds. For example, 2 colour, 1
        /// depth and 0 texture jobs done out of 4, 4 and 4 gives 3 of 12, reported as 25. This is
        /// called under jobsLock from the completion methods, and ReportProgress hands the value to
        /// the UI thread through ProgressChanged.
        /// </summary>
        private void JobsProgress()
        {
            double n = (double)efbJobsDone + efbZJobsDone + textureJobsDone;
            double d = (double)efbJobsToDo + efbZJobsToDo + textureJobsToDo;

            worker1.ReportProgress((int)((n / d) * 100.0));
        }

        private List<string> textureFileNames = new List<string>();
        private string TextureFileName(int i) { return textureFileNames[i]; }


        #endregion Jobs support


        #region main window

        /// <summary>
        /// InitializeComponent has to run before LoadWindowState, which sets rows and columns of
        /// the named grids it creates. The move, resize and close handlers all save the layout, and
        /// a recent-file menu click opens that file with the load cache on.
        /// </summary>
        public Window1()
        {
            // Settings of an earlier version are taken over once, on this version's first start;
            // SaveWindowState keeps the cleared flag.
            if (Properties.Settings.Default.upgradeRequired)
            {
                Properties.Settings.Default.Upgrade();
                Properties.Settings.Default.upgradeRequired = false;
            }
            InitializeComponent();
            LoadWindowState();
            Closing += Window_Closing;
            SizeChanged += Window_SizeChanged;
            LocationChanged += Window_LocationChanged;
            Loaded += Window_Loaded;
            RecentFileList.MenuClick += (s, e) =>
            {
                FileOpenFunc(e.Filepath, true);
            };
            Title = MyUtils.GetProductName();

            Init3D();
        }

        private void Window_LocationChanged(object sender, EventArgs e)
        {
            SaveWindowState();
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SaveWindowState();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            SaveWindowState();
        }

        /// <summary>
        /// Restores the saved window state once the window is loaded. Environment.CommandLine
        /// includes the program path, so a split of exactly two entries means one argument was
        /// given. With any other count the most recent file is reopened instead, unless Shift is
        /// held.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WindowState = (WindowState)Properties.Settings.Default.windowState;

            String cmdLine = Environment.CommandLine;
            string[] ss = MyUtils.SplitArgString(ref cmdLine, null);
            if (ss.Length == 2)
            {
                // If args exist, treat first arg as capture filename and cache-load if present
                FileOpenFunc(ss[1], true);
            }
            // Else open last used capture file
            // "Shift" key skips loading previous file
            else if ((InputManager.Current.PrimaryKeyboardDevice.Modifiers & ModifierKeys.Shift) == 0)
            {
                if (RecentFileList.FileNames.Count != 0)
                {
                    FileOpenFunc(RecentFileList.FileNames[0], true);
                }
            }
        }
        #endregion main window


        #region file menu
        /// <summary>
        /// Asks for a .piw file and opens it with the given cache setting; cancelling the dialog
        /// opens nothing.
        /// </summary>
        private void FileOpenHelper(bool useLoadCache)
        {
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            openFileDialog1.FileName = "Capture";
            openFileDialog1.DefaultExt = ".piw";
            openFileDialog1.Filter = "Batch Dumps (.piw)|*.piw";
            Nullable<bool> result = openFileDialog1.ShowDialog();
            if (result == true)
            {
                string filename = openFileDialog1.FileName;
                FileOpenFunc(filename, useLoadCache);
            }
        }

        private void DocumentOpenAllowed(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Opening through the command binding reuses cached images, while the separate uncached
        /// menu item has every image decoded again.
        /// </summary>
        private void DocumentOpen(object sender, ExecutedRoutedEventArgs e)
        {
            FileOpenHelper(true);
        }

        private void MenuItem_UncachedFileOpen_Click(object sender, RoutedEventArgs e)
        {
            FileOpenHelper(false);
        }

        private void DocumentExitAllowed(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void DocumentExit(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }
        #endregion file menu

        #region help menu
        private void DocumentHelpAllowed(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Shows the help index page in a new NavigationWindow on each call.
        /// </summary>
        private void DocumentHelp(object sender, ExecutedRoutedEventArgs e)
        {
            NavigationWindow helpLauncher = new NavigationWindow();
            Uri myUri = new Uri(@"\\docs.example\help-library\OnlineHelp\JaltaVo\Index.htm", UriKind.Absolute);
            helpLauncher.Source = myUri;
            helpLauncher.Show();
        }

        /// <summary>
        /// Reads the version and build date through MyUtils and shows them in a message box titled
        /// with the product name.
        /// </summary>
        private void MenuItem_About_Click(object sender, RoutedEventArgs e)
        {
            string date;
            Version ver = MyUtils.GetProductVersion(out date);
            string s =
                "(C) Copyright " + "2010" + " Syranor Developments Ltd.\n"
            + "\n"
            + "Version\t= " + ver.ToString() + "\n"
            + "Built\t= " + date + "\n";
            MessageBox.Show(s, MyUtils.GetProductName(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }
        #endregion help menu


        /// <summary>
        /// Opens only the first dropped file whose extension is exactly .piw, with the cache on.
        /// The comparison is case-sensitive, so a name ending in .PIW is passed over.
        /// </summary>
        private void Window_Drop(object sender, DragEventArgs e)
        {
            IDataObject dobj = e.Data;

            string[] filenames = dobj.GetData(DataFormats.FileDrop, true) as string[];
            
            if (null != filenames)
            {
                foreach (string filename in filenames)
                {
                    if (System.IO.Path.GetExtension(filename) == ".piw")
                    {
                        FileOpenFunc(filename, true);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Settings store pixel sizes, but rows 0 and 2 of gridLeft and columns 0 and 2 of gridMain
        /// are restored as star sizes, so only their ratio is kept: 300 and 100 give a 3:1 split of
        /// the space. A negative stored value leaves the XAML layout in place.
        /// </summary>
        private void LoadWindowState()
        {
            Width = Properties.Settings.Default.windowW;
            Left = Properties.Settings.Default.windowX;
            Height = Properties.Settings.Default.windowH;
            Top = Properties.Settings.Default.windowY;
            double r0 = Properties.Settings.Default.gridLeftR0;
            double r2 = Properties.Settings.Default.gridLeftR2;
            if (r0 >= 0)
            {
                gridLeft.RowDefinitions[0].Height = new GridLength(r0, GridUnitType.Star);
                gridLeft.RowDefinitions[2].Height = new GridLength(r2, GridUnitType.Star);
            }
            double c0 = Properties.Settings.Default.gridMainC0;
            double c2 = Properties.Settings.Default.gridMainC2;
            if (c0 >= 0)
            {
                gridMain.ColumnDefinitions[0].Width = new GridLength(c0, GridUnitType.Star);
                gridMain.ColumnDefinitions[2].Width = new GridLength(c2, GridUnitType.Star);
            }
            if (Properties.Settings.Default.recentFiles != null)
            {
                RecentFileList.FileNames = Properties.Settings.Default.recentFiles;
            }
        }

        /// <summary>
        /// Called on every move and resize and on closing, and writes the settings file each time.
        /// The window state is not stored while minimized, and position and size only in the normal
        /// state, so a maximized window keeps its earlier normal bounds. Before the window is
        /// loaded neither is stored, while splitter sizes and the recent-file list are always
        /// saved.
        /// </summary>
        private void SaveWindowState()
        {
            if (WindowState != WindowState.Minimized && IsLoaded)
            {
                Properties.Settings.Default.windowState = (int)WindowState;
            }
            if (WindowState == WindowState.Normal && IsLoaded)
            {
                Properties.Settings.Default.windowX = Left;
                Properties.Settings.Default.windowY = Top;
                Properties.Settings.Default.windowW = Width;
                Properties.Settings.Default.windowH = Height;
            }
            Properties.Settings.Default.gridLeftR0 = gridLeft.RowDefinitions[0].ActualHeight;
            Properties.Settings.Default.gridLeftR2 = gridLeft.RowDefinitions[2].ActualHeight;
            Properties.Settings.Default.gridMainC0 = gridMain.ColumnDefinitions[0].ActualWidth;
            Properties.Settings.Default.gridMainC2 = gridMain.ColumnDefinitions[2].ActualWidth;
            Properties.Settings.Default.recentFiles = RecentFileList.FileNames;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Clears every view and collection, then parses the capture text on the UI thread. It
        /// builds the texture and batch-time collections from the parsed commands and starts the
        /// worker that writes image files; EndLoading runs when that worker completes. A path that
        /// does not exist is removed from the recent list instead.
        /// </summary>
        private void FileOpenFunc(string captureFileName, bool useLoadCache)
        {
            // The loading worker and its pool jobs use the shared collections until they end, so
            // no other capture is opened meanwhile.
            if (worker1 != null && worker1.IsBusy)
            {
                MyUtils.WarningDialog(captureFileName + "\nnot opened: the previous capture is still loading.");
                return;
            }
            this.captureFileName = captureFileName;
            this.useLoadCache = useLoadCache;

            StatusBarManager.SetCaptureText("Loading " + this.captureFileName);
            StatusBarManager.SetFrameText(string.Empty);
            StatusBarManager.SetBatchText(string.Empty);
            StatusBarManager.SetTextureText(string.Empty);
            StatusBarManager.ShowProgress1(Visibility.Visible);

            if (System.IO.File.Exists(this.captureFileName))
            {
                // Every view loses its source and selection first, so nothing shows data from the
                // old capture while the shared collections are reset below.
                BatchTimeCollection.ResetControls(DataGridBatchTimes);
                BatchTimeCollection.Depopulate();
                TreeViewBatches.ItemsSource = null;
                TreeViewState.ItemsSource = null;
                ListViewTextures.ItemsSource = null;
                ItemsControlTextureSlots.ItemsSource = null;
                ImageEFB.Source = null;
                ImageZBuffer.Source = null;
                ImageTexture.Source = null;
                ListViewTextures.SelectedItem = null;

                MyTreeView.ClearTreeViewSelection(TreeViewBatches);
                MyTreeView.ClearTreeViewSelection(TreeViewState);

                // Shared collections and graphics state are emptied before parsing, since frames
                // and textures are appended to them.
                TextureCollection.Reset();
                TextureSlots.Reset(ItemsControlTextureSlots);
                FrameCollection.Reset();
                BitmapCollection.Reset();

                GfxState.Reset();

                // Read the frame and command contents
                String dirPath = System.IO.Path.GetDirectoryName(this.captureFileName);
                string str;
                using (MyStreamReader file = new MyStreamReader(this.captureFileName))
                {
                    // frame is the frame being filled. A BeginFrame while one is open is ignored,
                    // as is an EndFrame with none open. Each new frame gets FrameCollection.Count,
                    // its position in the collection, as its first argument.
                    GfxFrame frame = null;
                    while ((str = file.ReadLine()) != null)
                    {
                        // Lines that split into no arguments are skipped; the first argument picks
                        // the action and unknown keywords are ignored.
                        string[] args = MyUtils.SplitArgString(ref str, null);
                        if (args.Length < 1) continue;

                        switch (args[0])
                        {
                            case "BeginFrame":
                                if (frame != null) break;
                                frame = new GfxFrame(FrameCollection.Count, dirPath);
                                FrameCollection.Add(frame);
                                break;
                            case "EndFrame":
                                if (frame == null) break;
                                frame = null;
                                break;
                            // The four command kinds are all handed whole to the open frame; they
                            // are expected between BeginFrame and EndFrame, where frame is set.
                            case "Command":
                                frame.AddCommand(ref args);
                                break;
                            case "Texture":
                                frame.AddCommand(ref args);
                                break;
                            case "EFB":
                                frame.AddCommand(ref args);
                                break;
                            case "BatchTime":
                                frame.AddCommand(ref args);
                                break;
                        }
                    }
                }

                // Do this AFTER all file recording commands are looked at (don't interfere with caching)
                RecentFileList.InsertFile(this.captureFileName);

                // Must follow command loading above to work
                PopulateTextureCollection();

                // Batch times are gathered from the parsed frames here, but the chart is bound to
                // them only in EndLoading.
                BatchTimeCollection.Populate(FrameCollection);

                // A new worker for each load: progress is reported, cancellation is not supported.
                worker1 = new BackgroundWorker();

                worker1.WorkerReportsProgress = true;
                worker1.WorkerSupportsCancellation = false;

                worker1.DoWork += BackgroundWorker_ProcessEFB;
                worker1.ProgressChanged += BackgroundWorker_ProgressEFB;
                worker1.RunWorkerCompleted += BackgroundWorker_ProcessedEFB;

                worker1.RunWorkerAsync(this);
            }
            else
            {
                MyUtils.WarningDialog(this.captureFileName + "\nnot found.");
                RecentFileList.RemoveFile(this.captureFileName);
                StatusBarManager.SetCaptureText(string.Empty);
                StatusBarManager.ShowProgress1(Visibility.Hidden);
            }
        }

        /// <summary>
        /// Runs on a pool thread. The counters are zeroed, the texture, colour and depth jobs are
        /// queued in that order, and the worker then polls every 500 ms until each done count
        /// matches its to-do count. As a result, RunWorkerCompleted fires only after every queued
        /// job has saved its files.
        /// </summary>
        private void BackgroundWorker_ProcessEFB(object sender, DoWorkEventArgs e)
        {
            JobsInit();
            CreateTextureImageFiles();
            CreateEFBImageFiles();
            CreateEFBZImageFiles();

            while (!JobsAllDone())
            {
                Thread.Sleep(500);
            }
        }

        private void BackgroundWorker_ProgressEFB(object sender, ProgressChangedEventArgs e)
        {
            StatusBarManager.SetProgress1(e.ProgressPercentage);
        }

        /// <summary>
        /// Runs on the UI thread after DoWork returns. An exception from DoWork is rethrown here
        /// with its message and stack trace; otherwise the views are bound.
        /// </summary>
        private void BackgroundWorker_ProcessedEFB(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                throw new MyException(e.Error.Message + e.Error.StackTrace);
            }
            if (e.Cancelled)
            {
                return;
            }
            EndLoading();
        }

        /// <summary>
        /// Binds the views only after loading, so the image files their items refer to already
        /// exist. GfxState.Init runs before the state tree receives it as its source. A null tree
        /// item for the first frame is passed over, but focus still moves to the batch tree.
        /// </summary>
        private void EndLoading()
        {
            statusProgress1.Visibility = Visibility.Hidden;

            StatusBarManager.SetCaptureText("Capture file : " + captureFileName);
            TreeViewBatches.ItemsSource = FrameCollection;

            ListViewTextures.ItemsSource = TextureCollection;

            CollectionViewSource cvs =
                Resources["BatchTimesCVS"] as CollectionViewSource;
            cvs.Source = BatchTimeCollection;

            GfxState.Init();
            TreeViewState.ItemsSource = GfxState;

            // The first frame is selected when the capture held one.
            TreeViewItem tvi = FrameCollection.Count > 0 ? MyTreeView.GetTreeViewItem(TreeViewBatches, FrameCollection[0]) : null;
            if (tvi != null)
            {
                tvi.IsSelected = true;
                tvi.IsExpanded = true;
                tvi.BringIntoView();
            }
            TreeViewBatches.Focus();
        }

        #region bitmap collection
        public static BitmapCollectionManager BitmapCollection
        {
            get { return bitmapCollection; }
        }
        #endregion

        #region batch tree view

        /// <summary>
        /// The selected item can be a batch or a command; a command is mapped to its batch through
        /// its frame and batch indices, and any other item, such as a frame, changes nothing.
        /// ResolveState runs first so that TextureSlots.Update, given the same GfxState, works from
        /// the state resolved for this batch.
        /// </summary>
        void TreeViewBatches_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeView tv = sender as TreeView;
            GfxBatch bat = tv.SelectedItem as GfxBatch;
            GfxCmdBase cmd = tv.SelectedItem as GfxCmdBase;
            if (bat == null && cmd != null)
            {
                bat = FrameCollection[cmd.FrameIndex].GfxBatches[cmd.BatchIndex];
            }
            if (bat != null)
            {
                GfxState.ResolveState(bat);

                UpdateEFBImageControl(bat);

                TextureSlots.Update(GfxState, ItemsControlTextureSlots);

                StatusBarManager.SetFrameText("Frame : " + bat.FrameIndex.ToString());
                StatusBarManager.SetBatchText("Batch : " + bat.BatchIndex.ToString());
            }
        }

        /// <summary>
        /// Double-clicking a TextureSlot or CopyTex command selects the texture it names; the id is
        /// its third or second argument respectively. IndexOf turns that id into a list position,
        /// and an id not in the collection, or any other item, leaves the selection alone.
        /// </summary>
        void TreeViewBatches_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            int texId = -1;

            TreeView tv = sender as TreeView;
            GfxCmdBase cmd = tv.SelectedItem as GfxCmdBase;
            if (cmd != null)
            {
                GfxCmdCommand cmdC = cmd as GfxCmdCommand;
                if (cmdC != null)
                {
                    switch (cmdC.CmdArgs[0])
                    {
                        // Specific texture commands
                        case "TextureSlot":
                            texId = Int32.Parse(cmdC.CmdArgs[2]);
                            break;
                        case "CopyTex":
                            texId = Int32.Parse(cmdC.CmdArgs[1]);
                            break;
                    }
                }
            }
            if (texId >=0)
            {
                int i = TextureCollection.IndexOf(texId);
                if (i >= 0)
                {
                    ListViewTextures.SelectedIndex = i;
                    ListViewTextures.ScrollIntoView(ListViewTextures.SelectedItem);
                }
            }
        }

        #endregion



        #region batch times chart
        public static BatchTimeManager BatchTimeCollection
        {
            get { return batchTimeCollection; }
        }

        /// <summary>
        /// SelectAllFlag is a one-shot request. It is cleared before SelectAllCells, so the
        /// selection change that call raises comes back here with the flag off and takes the normal
        /// path. Totals add up each selected row, e.g. rows of 1.5 and 2.0 ms GPU give GPU=3.5ms,
        /// and show zero when nothing is selected.
        /// </summary>
        void DataGridBatchTimes_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            DataGrid dg = sender as DataGrid;

            if (BatchTimeCollection.SelectAllFlag)
            {
                BatchTimeCollection.SelectAllFlag = false;
                dg.SelectAllCells();
            }

            float totGpu = 0.0f;
            float totCpu = 0.0f;
            float totStall = 0.0f;
            List<GfxBatchTimeData> batTimes = new List<GfxBatchTimeData>();
            foreach (object obj in dg.SelectedItems)
            {
                GfxBatchTimeData data = obj as GfxBatchTimeData;
                if (data != null)
                {
                    batTimes.Add(data);
                    totGpu += data.LVBatchTimeGPU;
                    totCpu += data.LVBatchTimeCPU;
                    totStall += data.LVBatchTimeStall;
                }
            }
            // Every chart series is given the same list of selected rows, and a selection of
            // exactly one row also selects that row's batch in the tree.
            if (batTimes.Count > 0)
            {
                Chart chart = ((Window1)Application.Current.MainWindow).ChartBatchTimesGPU;
                ColumnSeries cs1 = chart.Series[0] as ColumnSeries;
                cs1.ItemsSource = batTimes;
                chart = ((Window1)Application.Current.MainWindow).ChartBatchTimesCPU;
                cs1 = chart.Series[0] as ColumnSeries;
                cs1.ItemsSource = batTimes;
                chart = ((Window1)Application.Current.MainWindow).ChartBatchTimesGPUCPU;
                cs1 = chart.Series[0] as ColumnSeries;
                cs1.ItemsSource = batTimes;
                cs1 = chart.Series[1] as ColumnSeries;
                cs1.ItemsSource = batTimes;
                if (batTimes.Count == 1)
                {
                    GfxBatchTimeData data = batTimes[0];
                    if (data != null)
                    {
                        MyTreeView.SelectItem(TreeViewBatches, FrameCollection[data.LVFrameIndex].GfxBatches[data.LVBatchIndex]);
                    }
                }
            }
            TextBlockTotalTime.Text = String.Format("Selected totals: GPU={0}ms CPU={1}ms Stall={2}ms", totGpu, totCpu, totStall);
        }

        /// <summary>
        /// Only a selection of exactly one chart column moves the batch tree; the column's data
        /// carries the frame and batch index of its batch.
        /// </summary>
        void SelectChartBatch(System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 1)
            {
                GfxBatchTimeData data = e.AddedItems[0] as GfxBatchTimeData;
                if (data != null)
                {
                    MyTreeView.SelectItem(TreeViewBatches, FrameCollection[data.LVFrameIndex].GfxBatches[data.LVBatchIndex]);
                }
            }
        }

        void ColumnSeries_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectChartBatch(e);
        }

        #endregion

        #region frame collection
        public static FrameCollectionManager FrameCollection
        {
            get { return frameCollection; }
        }
        #endregion


        #region gfx state

        /// <summary>
        /// Looked up from the window's resources under the GfxState key on each access.
        /// </summary>
        public GfxStateManager GfxState
        {
            get { return (GfxStateManager)FindResource("GfxState"); }
        }
        #endregion


        #region texture collection
        public static TextureCollectionManager TextureCollection
        {
            get { return textureCollection; }
        }

        public static TextureSlotsManager TextureSlots
        {
            get { return textureSlots; }
        }

        /// <summary>
        /// Runs on the pool thread that finished a texture job; the increment and the progress
        /// report happen together under jobsLock.
        /// </summary>
        private void TextureJobDone()
        {
            lock (jobsLock)
            {
                ++textureJobsDone;
                JobsProgress();
            }
        }

        /// <summary>
        /// Adds one TextureObject per Texture command, walking frames, batches and commands in
        /// order, so list order follows the capture. It needs the commands parsed first, and
        /// CreateTextureImageFiles later reads each object's command.
        /// </summary>
        private void PopulateTextureCollection()
        {
            foreach (GfxFrame frm in FrameCollection)
            {
                foreach (GfxBatch bat in frm.GfxBatches)
                {
                    foreach (GfxCmdBase cmd in bat.GfxCmds)
                    {
                        GfxCmdTexture cmdTex = cmd as GfxCmdTexture;
                        if (cmdTex != null)
                        {
                            TextureCollection.Add(new TextureObject(ref cmdTex));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one job for each mip that needs a picture file and queues them all to the thread
        /// pool. The to-do count is set before any job is queued, so every progress report already
        /// counts all texture jobs.
        /// </summary>
        private void CreateTextureImageFiles()
        {
            // Queue up the image decode
            List<TextureJobInfo> jobInfos = new List<TextureJobInfo>();
            for (int texInd = 0; texInd < TextureCollection.Count; texInd++)
            {
                GfxCmdTexture cmdTex = TextureCollection[texInd].Cmd;
                for (int mipLevel = 0; mipLevel < cmdTex.NumMips; mipLevel++)
                {
                    // Create source and destination filenames
                    string datFileName = System.IO.Path.ChangeExtension(cmdTex.FileName, ".dat");
                    string picFileName = MyImageFile.MakeTextureBitmapFileName(cmdTex.FileName, mipLevel);

                    // Figure out if the mip is worth recreating
                    bool createNewPic = true;
                    // With the cache on, a mip is skipped when its picture exists and was written
                    // after the .dat. An older picture, or the cache being off, has the mip
                    // decoded again.
                    if (UseLoadCache)
                    {
                        if (System.IO.File.Exists(picFileName))
                        {
                            if (System.IO.File.GetLastWriteTime(picFileName) > System.IO.File.GetLastWriteTime(datFileName))
                            {
                                createNewPic = false;
                            }
                        }
                    }
                    if (createNewPic)
                    {
                        GXTexFmt mipFormat = (GXTexFmt)cmdTex.Format;

                        // mip offset calculation
                        int mipStart = 0;
                        int mipSize = 0;
                        int mipWidth = 0;
                        int mipHeight = 0;
                        for (int tempMipLevel = 0; tempMipLevel <= mipLevel; ++tempMipLevel)
                        {
                            mipStart += mipSize;
                            mipWidth = Math.Max(1, cmdTex.Width >> tempMipLevel);
                            mipHeight = Math.Max(1, cmdTex.Height >> tempMipLevel);
                            mipSize = TextureObject.GXTextureSize(mipFormat, mipWidth, mipHeight);
                            mipSize = (mipSize + 31) & ~31; // next 32 byte boundary
                        }

                        TextureJobInfo job = new TextureJobInfo(datFileName, picFileName, mipFormat, mipWidth, mipHeight, mipStart, mipSize);
                        jobInfos.Add(job);
                    }
                }
            }
            textureJobsToDo = jobInfos.Count; textureJobsDone = 0;
            foreach (TextureJobInfo job in jobInfos)
            {
                ThreadPool.QueueUserWorkItem(ThreadPoolCallbackTexture, job);
            }
        }

        /// <summary>
        /// Each job reads the whole .dat and copies out its mip's byte range. It byte-swaps the
        /// data except for GX_TF_I4 and GX_TF_CMPR, deswizzles it into a buffer of the same length,
        /// and decompresses GX_TF_CMPR data into one eight times as long. GXTextureConvert's result
        /// replaces the bytes unless it is null. The data is wrapped in a 96 dpi bitmap and saved
        /// before the job is counted as done.
        /// </summary>
        public void ThreadPoolCallbackTexture(Object threadContext)
        {
            TextureJobInfo jobInfo = (TextureJobInfo)threadContext;
            byte[] imageData = MyUtils.ReadBinaryFile(jobInfo.DatFileName);
            byte[] subLevelData = new byte[jobInfo.MipSize];
            for (int j = 0; j < subLevelData.Length; j++)
            {
                subLevelData[j] = imageData[j + jobInfo.MipStart];
            }
            imageData = subLevelData; subLevelData = null;

            switch (jobInfo.MipFormat)
            {
                case GXTexFmt.GX_TF_I4:
                case GXTexFmt.GX_TF_CMPR:
                    break;
                default:
                    TextureSwizzler.ByteSwapBuffer_Mg(imageData);
                    break;
            }
            byte[] deswizzled = new byte[imageData.Length];
            TextureSwizzler.DeSwizzleTexture_Mg(deswizzled, imageData, jobInfo.MipWidth, jobInfo.MipHeight, jobInfo.MipFormat);
            imageData = deswizzled; deswizzled = null;

            if (jobInfo.MipFormat == GXTexFmt.GX_TF_CMPR)
            {
                byte[] decompressed = new byte[imageData.Length * 8];
                TextureSwizzler.DecompressImage_Mg(decompressed, imageData, jobInfo.MipWidth, jobInfo.MipHeight, 1);
                imageData = decompressed; decompressed = null;
            }

            byte[] converted = TextureObject.GXTextureConvert(imageData, jobInfo.MipFormat, jobInfo.MipWidth, jobInfo.MipHeight);
            if (converted != null)
            {
                imageData = converted; converted = null;
            }

            PixelFormat texFmt = TextureObject.GxTextureFormatToWPFPixelFormat(jobInfo.MipFormat);
            // Row stride rounded up to whole bytes: a width of 5 at 4 bits per pixel gives (20 +
            // 7) / 8 = 3, and a width of 100 at 32 bits gives 400.
            int texStride = (jobInfo.MipWidth * texFmt.BitsPerPixel + 7) / 8;

            BitmapSource bitmapSource = BitmapSource.Create(jobInfo.MipWidth, jobInfo.MipHeight, 96, 96, texFmt, null, imageData, texStride);
            // Use the split mip file
            MyImageFile.SaveSplit(jobInfo.PicFileName, bitmapSource, false);

            TextureJobDone();
        }

        #region texture reuse menu
        /// <summary>
        /// Shows the selected texture's RGB bitmap as the image and its alpha bitmap as the second
        /// brush, and names the texture in the status bar.
        /// </summary>
        private void ListViewTextures_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListView lv = sender as ListView;
            TextureObject tex = lv.SelectedItem as TextureObject;
            if (tex != null)
            {
                ImageTexture.Source = tex.LVFullBitmapRGB;
                ImageBrush ib = new ImageBrush(tex.LVFullBitmapA);
                ImageTexture.Source2 = ib;
                StatusBarManager.SetTextureText("Texture : " + tex.LVName);
            }
        }

        /// <summary>
        /// The bracket keys step the current mip down or up, kept between 0 and LVNumMips - 1.
        /// Setting SelectedIndex to -1 and back raises SelectionChanged twice, so
        /// ListViewTextures_SelectionChanged reads the bitmaps afresh after the change. Setting the
        /// same index again would raise nothing.
        /// </summary>
        private void Image_KeyDown(object sender, KeyEventArgs e)
        {
            TextureObject texObj = ListViewTextures.SelectedItem as TextureObject;
            if (texObj != null)
            {
                switch (e.Key)
                {
                    case Key.OemPipe:
                        break;
                    case Key.OemOpenBrackets:
                        if (texObj.CurMipLevel > 0)
                        {
                            texObj.CurMipLevel--;
                            int i = ListViewTextures.SelectedIndex;
                            ListViewTextures.SelectedIndex = -1;
                            ListViewTextures.SelectedIndex = i;
                        }
                        break;
                    case Key.OemCloseBrackets:
                        if (texObj.CurMipLevel < texObj.LVNumMips-1)
                        {
                            texObj.CurMipLevel++;
                            int i = ListViewTextures.SelectedIndex;
                            ListViewTextures.SelectedIndex = -1;
                            ListViewTextures.SelectedIndex = i;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Finds the first texture whose full RGB bitmap is the very object the clicked slot image
        /// shows, comparing references, and selects and scrolls to it.
        /// </summary>
        private void ImageSlot_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Image im = sender as Image;
            if (im != null)
            {
                for (int i = 0; i < TextureCollection.Count; i++)
                {
                    if (TextureCollection[i].LVFullBitmapRGB == im.Source)
                    {
                        ListViewTextures.SelectedIndex = i;
                        ListViewTextures.ScrollIntoView(ListViewTextures.SelectedItem);
                        break;
                    }
                }
            }
        }


        /// <summary>
        /// Hands ImageTexture_Info to the control as its info callback on every mouse move over it.
        /// </summary>
        private void ImageTexture_MouseMove(object sender, MouseEventArgs e)
        {
            ImageTexture.CtrlInfoCallback = ImageTexture_Info;
        }

        /// <summary>
        /// Hides the popup when the pointer leaves the texture; otherwise positions it and fills
        /// its lines. Channels show as 0 to 1 values and as bytes, e.g. A = 128 shows
        /// 0.50(128/255), and the mip as 1-based, so level 0 of 4 shows 01/04. Color is a struct
        /// passed by value, so forcing A to 255 for the second swatch leaves the first brush with
        /// the real alpha.
        /// </summary>
        private void ImageTexture_Info(bool outsideTexture, ref int infoState,
            Border bd, Point mousePos, Point mouseNormPos, Point ctrlMousePos, Color colourData)
        {
            if (outsideTexture)
            {
                PopupTextureInfo.IsOpen = false;
                return;
            }
            else
            {
                PopupTextureInfo.IsOpen = true;
            }
            MyPopup.PositionPopup(PopupTextureInfo, ref infoState, bd, ctrlMousePos);

            double pixelA = colourData.A / 255.0;
            double pixelR = colourData.R / 255.0;
            double pixelG = colourData.G / 255.0;
            double pixelB = colourData.B / 255.0;

            int curMip = 0;
            int totalMips = 0;
            TextureObject tex = ListViewTextures.SelectedItem as TextureObject;
            if (tex != null)
            {
                curMip = tex.CurMipLevel;
                totalMips = tex.LVNumMips;
            }

            StringBuilder sb = new StringBuilder(256);
            sb.AppendFormat(" Mip  {0:00}/{1:00}", curMip + 1, totalMips);
            text0t.Text = sb.ToString(); sb.Remove(0, sb.Length);

            sb.AppendFormat("Pixel X={0}, Y={1}", (int)mousePos.X, (int)mousePos.Y);
            text1t.Text = sb.ToString(); sb.Remove(0, sb.Length);
            sb.AppendFormat("Texel U={0:0.00}, V={1:0.00}", mouseNormPos.X, mouseNormPos.Y);
            text2t.Text = sb.ToString(); sb.Remove(0, sb.Length);
            sb.AppendFormat("  A   {0:0.00}({1:000}/255)", pixelA, colourData.A);
            text3t.Text = sb.ToString(); sb.Remove(0, sb.Length);
            sb.AppendFormat("  R   {0:0.00}({1:000}/255)", pixelR, colourData.R);
            text4t.Text = sb.ToString(); sb.Remove(0, sb.Length);
            sb.AppendFormat("  G   {0:0.00}({1:000}/255)", pixelG, colourData.G);
            text5t.Text = sb.ToString(); sb.Remove(0, sb.Length);
            sb.AppendFormat("  B   {0:0.00}({1:000}/255)", pixelB, colourData.B);
            text6t.Text = sb.ToString(); sb.Remove(0, sb.Length);

            SolidColorBrush cBrush = new SolidColorBrush(colourData);
            PixCol2t.Fill = cBrush;
            colourData.A = 255;
            SolidColorBrush cBrushB = new SolidColorBrush(colourData);
            PixCol1t.Background = cBrushB;
        }
        #endregion texture reuse menu


        #endregion texturecollection
        


        #region EFB Colour/Alpha images

        /// <summary>
        /// Counts a finished colour job and reports progress, both under jobsLock.
        /// </summary>
        private void EFBJobDone()
        {
            lock (jobsLock)
            {
                ++efbJobsDone;
                JobsProgress();
            }
        }

        /// <summary>
        /// Walks back from the selected batch to the nearest batch at or before it that has an EFB
        /// file name: with one at batch 3, selecting batch 5 shows batch 3's image. With none
        /// earlier in the frame, the images stay as they were. menuItemAccum1 and menuItemAccum3,
        /// inverted, choose the flag passed to the file-name helpers, and depth is shown only when
        /// that batch has a depth file.
        /// </summary>
        private void UpdateEFBImageControl(GfxBatch bat)
        {
            GfxFrame frm = FrameCollection[bat.FrameIndex];
            int batInd = bat.BatchIndex;
            for (; batInd >= 0; batInd--)
            {
                if (frm.GfxBatches[batInd].EFBFileName != string.Empty)
                {
                    break;
                }
            }
            if (batInd >= 0)
            {
                bool alpha = !menuItemAccum1.IsChecked;
                ImageEFB.Source = BitmapCollection.FindByFileName(MyImageFile.MakeBitmapFileName(frm.GfxBatches[batInd].EFBFileName, alpha)).Bitmap;
                ImageBrush ib = new ImageBrush(BitmapCollection.FindByFileName(MyImageFile.MakeAlphaBitmapFileName(frm.GfxBatches[batInd].EFBFileName, alpha)).Bitmap);
                ImageEFB.Source2 = ib;

                if (frm.GfxBatches[batInd].EFBFileNameZ != null)
                {
                    alpha = !menuItemAccum3.IsChecked;
                    ImageZBuffer.Source = BitmapCollection.FindByFileName(MyImageFile.MakeBitmapFileName(frm.GfxBatches[batInd].EFBFileNameZ, alpha)).Bitmap;
                    ImageZBuffer.Source2 = null;
                }
            }
        }

        /// <summary>
        /// Decides per frame whether its colour images must be rebuilt: always with the cache off,
        /// otherwise when any of them is missing or older than its .dat. In that case every image
        /// of the frame is rebuilt in command order, since each job unpacks onto the buffer the
        /// previous job left.
        /// </summary>
        private void CreateEFBImageFiles()
        {
            foreach (GfxFrame frm in FrameCollection)
            {
                bool recreateImages = false;
                if (!UseLoadCache)
                {
                    recreateImages = true;
                }
                efbFileNames = new List<string>();
                foreach (GfxBatch bat in frm.GfxBatches)
                {
                    foreach (GfxCmdBase cmd in bat.GfxCmds)
                    {
                        if (cmd is GfxCmdEFB)
                        {
                            string pngName = ((GfxCmdEFB)cmd).FileName;
                            efbFileNames.Add(pngName);
                            if (!recreateImages)
                            {
                                string datName = System.IO.Path.ChangeExtension(pngName, ".dat");
                                if (!File.Exists(pngName))
                                {
                                    recreateImages = true;
                                }
                                else
                                {
                                    if (File.GetLastWriteTime(pngName) < File.GetLastWriteTime(datName))
                                    {
                                        recreateImages = true;
                                    }
                                }
                            }
                        }
                    }
                }
                if (recreateImages)
                {
                    PixelFormat efbFmt = PixelFormats.Bgra32;
                    int efbWidth = 640;
                    int efbHeight = 528;
                    // (640 × 32 + 7) / 8 = 2560 bytes per row, so the buffer holds 1,351,680
                    // bytes; it is allocated anew, zero-filled, for each frame being rebuilt.
                    int efbStride1 = (efbWidth * efbFmt.BitsPerPixel + 7) / 8;
                    efbDeltaRawImage = new byte[efbStride1 * efbHeight];

                    efbJobsToDo = efbFileNames.Count; efbJobsDone = 0;
                    efbJobInd = 0;
                    for (int i = 0; i < efbJobsToDo; i++)
                    {
                        ThreadPool.QueueUserWorkItem(ThreadPoolCallbackEFB);
                    }
                    // With more than one frame, the next frame replaces efbFileNames, the buffer
                    // and the counters, so this frame's jobs must finish first; a single frame is
                    // left to the worker's JobsAllDone loop.
                    if (FrameCollection.Count > 1)
                    {
                        // Wait for all the EFB jobs to finish
                        while (efbJobsDone != efbJobsToDo) Thread.Sleep(500);
                    }
                }
            }
        }

        /// <summary>
        /// Takes the next file name, unpacks its .dat onto the shared buffer and copies that into a
        /// bitmap, all under the buffer's lock. This way jobs apply the dumps in list order
        /// whichever thread runs them. The frozen bitmap can be encoded outside the lock. The same
        /// data is then unpacked onto a fresh zero-filled buffer and saved through SaveSplit with
        /// the flag set.
        /// </summary>
        private void ThreadPoolCallbackEFB(Object threadContext)
        {
            PixelFormat efbFmt = PixelFormats.Bgra32;
            int efbWidth = 640;
            int efbHeight = 528;
            int efbStride = (efbWidth * efbFmt.BitsPerPixel + 7) / 8;

            string pngName;
            byte[] deltaData;
            BitmapSource efbColourImage;
            lock (efbDeltaRawImage)
            {
                pngName = efbFileNames[efbJobInd++];

                string datName = System.IO.Path.ChangeExtension(pngName, ".dat");
                deltaData = MyUtils.ReadBinaryFile(datName);
                TextureSwizzler.UnpackDelta_Mg(efbDeltaRawImage, deltaData, efbDeltaRawImage.Length);

                efbColourImage = BitmapSource.Create(efbWidth, efbHeight, 96, 96, efbFmt, null, efbDeltaRawImage, efbStride);
                efbColourImage.Freeze();
            }
            MyImageFile.SaveSplit(pngName, efbColourImage, false);

            byte[] alphaRawImage = new byte[efbStride * efbHeight];
            TextureSwizzler.UnpackDelta_Mg(alphaRawImage, deltaData, alphaRawImage.Length);

            BitmapSource efbColourImage1 = BitmapSource.Create(efbWidth, efbHeight, 96, 96, efbFmt, null, alphaRawImage, efbStride);
            efbColourImage1.Freeze();

            MyImageFile.SaveSplit(pngName, efbColourImage1, true);

            EFBJobDone();
        }

        #region EFB reuse menu
        /// <summary>
        /// Hands ImageEFB_Info to the EFB image control as its info callback on every mouse move.
        /// </summary>
        private void ImageEFB_MouseMove(object sender, MouseEventArgs e)
        {
            ImageEFB.CtrlInfoCallback = ImageEFB_Info;
        }

        /// <summary>
        /// Same popup handling as for textures, without the mip line; channel values show both as 0
        /// to 1 fractions and as bytes.
        /// </summary>
        private void ImageEFB_Info(bool outsideTexture, ref int infoState,
            Border bd, Point mousePos, Point mouseNormPos, Point ctrlMousePos, Color colourData)
        {
            if (outsideTexture)
            {
                PopupEFBInfo.IsOpen = false;
                return;
            }
            else
            {
                PopupEFBInfo.IsOpen = true;
            }
            MyPopup.PositionPopup(PopupEFBInfo, ref infoState, bd, ctrlMousePos);

            double pixelA = colourData.A / 255.0;
            double pixelR = colourData.R / 255.0;
            double pixelG = colourData.G / 255.0;
            double pixelB = colourData.B / 255.0;

            StringBuilder sb = new StringBuilder(256);
            sb.AppendFormat("Pixel X={0}, Y={1}", (int)mousePos.X, (int)mousePos.Y);
            text1.Text = sb.ToString(); sb.Remove(0, sb.Length);
            sb.AppendFormat("Texel U={0:0.00}, V={1:0.00}", mouseNormPos.X, mouseNormPos.Y);
            text2.Text = sb.ToString(); sb.Remove(0, sb.Length);
            sb.AppendFormat("  A   {0:0.00}({1:000}/255)", pixelA, colourData.A);
            text3.Text = sb.ToString(); sb.Remove(0, sb.Length);
            sb.AppendFormat("  R   {0:0.00}({1:000}/255)", pixelR, colourData.R);
            text4.Text = sb.ToString(); sb.Remove(0, sb.Length);
            sb.AppendFormat("  G   {0:0.00}({1:000}/255)", pixelG, colourData.G);
            text5.Text = sb.ToString(); sb.Remove(0, sb.Length);
            sb.AppendFormat("  B   {0:0.00}({1:000}/255)", pixelB, colourData.B);
            text6.Text = sb.ToString(); sb.Remove(0, sb.Length);

            SolidColorBrush cBrush = new SolidColorBrush(colourData);
            PixCol2.Fill = cBrush;
            colourData.A = 255;
            SolidColorBrush cBrushB = new SolidColorBrush(colourData);
            PixCol1.Background = cBrushB;
        }

        /// <summary>
        /// Shows the EFB image again for the batch selected in the tree, so a changed menu check
        /// takes effect at once; a selected command maps to its batch as in the tree handler.
        /// </summary>
        private void MenuItemAccum1_Click(object sender, RoutedEventArgs e)
        {
            TreeView tv = TreeViewBatches;
            GfxBatch bat = tv.SelectedItem as GfxBatch;
            GfxCmdBase cmd = tv.SelectedItem as GfxCmdBase;
            if (bat == null && cmd != null)
            {
                bat = FrameCollection[cmd.FrameIndex].GfxBatches[cmd.BatchIndex];
            }
            if (bat != null)
            {
                UpdateEFBImageControl(bat);
            }
        }
        #endregion EFB reuse menu


        #endregion EFB Colour/Alpha images



        #region EFB Depth images

        /// <summary>
        /// Counts a finished depth job and reports progress, both under jobsLock.
        /// </summary>
        private void EFBZJobDone()
        {
            lock (jobsLock)
            {
                ++efbZJobsDone;
                JobsProgress();
            }
        }

        /// <summary>
        /// Same per-frame rebuild rule as the colour images, but only EFB commands that carry a
        /// depth file name are counted, and the Pbgra32 buffer starts filled with 0xff instead of
        /// zero.
        /// </summary>
        private void CreateEFBZImageFiles()
        {
            foreach (GfxFrame frm in FrameCollection)
            {
                bool recreateImages = false;
                if (!UseLoadCache)
                {
                    recreateImages = true;
                }
                efbZFileNames = new List<string>();
                foreach (GfxBatch bat in frm.GfxBatches)
                {
                    foreach (GfxCmdBase cmd in bat.GfxCmds)
                    {
                        if (cmd is GfxCmdEFB)
                        {
                            string pngName = ((GfxCmdEFB)cmd).FileNameZ;
                            if (pngName != null)
                            {
                                efbZFileNames.Add(pngName);
                                if (!recreateImages)
                                {
                                    string datName = System.IO.Path.ChangeExtension(pngName, ".dat");
                                    if (!File.Exists(pngName))
                                    {
                                        recreateImages = true;
                                    }
                                    else
                                    {
                                        if (File.GetLastWriteTime(pngName) < File.GetLastWriteTime(datName))
                                        {
                                            recreateImages = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                if (recreateImages)
                {
                    PixelFormat efbFmt = PixelFormats.Pbgra32;
                    int efbWidth = 640;
                    int efbHeight = 528;
                    int efbStride1 = (efbWidth * efbFmt.BitsPerPixel + 7) / 8;
                    efbDeltaZRawImage = new byte[efbStride1 * efbHeight];
                    for (int j = 0; j < efbDeltaZRawImage.Length; j++) efbDeltaZRawImage[j] = 0xff;

                    efbZJobsToDo = efbZFileNames.Count; efbZJobsDone = 0;
                    efbZJobInd = 0;
                    for (int i = 0; i < efbZJobsToDo; i++)
                    {
                        ThreadPool.QueueUserWorkItem(ThreadPoolCallbackEFBZ);
                    }

                    // As for colour, the next frame would replace the depth list, buffer and
                    // counters, so with more than one frame this frame's jobs are awaited here.
                    if (FrameCollection.Count > 1)
                    {
                        // Wait for all the EFB jobs to finish
                        while (efbZJobsDone != efbZJobsToDo) Thread.Sleep(500);
                    }
                }
            }
        }

        /// <summary>
        /// Like the colour job, but with the depth unpacker and a plain Save. The second image is
        /// unpacked onto a fresh buffer of 255s and saved under the name MakeBitmapFileName gives
        /// with true.
        /// </summary>
        private void ThreadPoolCallbackEFBZ(Object threadContext)
        {
            PixelFormat efbFmt = PixelFormats.Pbgra32;
            int efbWidth = 640;
            int efbHeight = 528;
            int efbStride = (efbWidth * efbFmt.BitsPerPixel + 7) / 8;

            string pngName;
            byte[] deltaData;
            BitmapSource efbColourImage;
            lock (efbDeltaZRawImage)
            {
                pngName = efbZFileNames[efbZJobInd++];

                string datName = System.IO.Path.ChangeExtension(pngName, ".dat");

                deltaData = MyUtils.ReadBinaryFile(datName);
                TextureSwizzler.UnpackDeltaZ_Mg(efbDeltaZRawImage, deltaData, efbDeltaZRawImage.Length);

                efbColourImage = BitmapSource.Create(efbWidth, efbHeight, 96, 96, efbFmt, null, efbDeltaZRawImage, efbStride);

                efbColourImage.Freeze();
            }
            MyImageFile.Save(pngName, efbColourImage);

            byte[] zRawImage = new byte[efbStride * efbHeight];
            for (int ind = 0; ind < zRawImage.Length; ind++) zRawImage[ind] = 255;
            TextureSwizzler.UnpackDeltaZ_Mg(zRawImage, deltaData, zRawImage.Length);

            BitmapSource efbColourImage1 = BitmapSource.Create(efbWidth, efbHeight, 96, 96, efbFmt, null, zRawImage, efbStride);
            efbColourImage1.Freeze();

            string pngName1 = MyImageFile.MakeBitmapFileName(pngName, true);
            MyImageFile.Save(pngName1, efbColourImage1);

            EFBZJobDone();
        }

        #region zbuffer reuse menu
        private void ImageZBuffer_MouseMove(object sender, MouseEventArgs e)
        {
            ImageZBuffer.CtrlInfoCallback = ImageZBuffer_Info;
        }

        /// <summary>
        /// Depth is read from R, G and B as one 24-bit value, R highest, and scaled by 0xFFFFFF;
        /// alpha is ignored. For R = 0x80 and G = B = 0 the value is 0x800000 = 8388608, shown as
        /// Z=0.50000003 (0x800000).
        /// </summary>
        private void ImageZBuffer_Info(bool outsideTexture, ref int infoState,
            Border bd, Point mousePos, Point mouseNormPos, Point ctrlMousePos, Color colourData)
        {
            if (outsideTexture)
            {
                PopupZBufferInfo.IsOpen = false;
                return;
            }
            else
            {
                PopupZBufferInfo.IsOpen = true;
            }
            MyPopup.PositionPopup(PopupZBufferInfo, ref infoState, bd, ctrlMousePos);

            int zVal = (colourData.R << 16) + (colourData.G << 8) + (colourData.B);
            double zDepth = zVal / (double)0xffffff;

            StringBuilder sb = new StringBuilder(256);
            sb.AppendFormat("Pixel X={0}, Y={1}", (int)mousePos.X, (int)mousePos.Y);
            text12.Text = sb.ToString(); sb.Remove(0, sb.Length);
            sb.AppendFormat("Texel U={0:0.00}, V={1:0.00}", mouseNormPos.X, mouseNormPos.Y);
            text22.Text = sb.ToString(); sb.Remove(0, sb.Length);
            sb.AppendFormat("Depth Z={0:0.00000000} (0x{1:x6})", zDepth, zVal);
            text32.Text = sb.ToString(); sb.Remove(0, sb.Length);

        }
        #endregion zbuffer reuse menu

        #endregion EFB Depth images





        #region Geometry collection
        public static GeometryCollectionManager GeometryCollection
        {
            get { return geometryCollection; }
        }

        /// <summary>
        /// The trackball takes mouse input from border3D and moves the camera through the transform
        /// assigned to it. The .obj list comes from TestData\obj, three folders above the current
        /// directory; when that folder is absent the list stays empty.
        /// </summary>
        private void Init3D()
        {
            // Assign the camera controls to the background border
            _3DTools.Trackball t = new _3DTools.Trackball();
            t.EventSource = border3D;
            viewport3D.Camera.Transform = t.Transform;

            // Populate the list view with .obj files
            string objDir = Path.GetFullPath(@"..\..\..\TestData\obj");
            if (Directory.Exists(objDir))
            {
                string[] paths = Directory.GetFiles(objDir);
                Items3D.ItemsSource = paths;
            }
        }

        /// <summary>
        /// Replaces the displayed model: every non-light visual is removed, the chosen file is
        /// loaded as one model, and border3D takes focus so its key handler moves the camera.
        /// </summary>
        private void Items3D_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListView lv = sender as ListView;
            string path = lv.SelectedItem as string;
            if (path != null)
            {
                // Clear the scene
                ClearViewport();

                // Finally load and display the selected .obj file
                ModelVisual3D model1 = new ModelVisual3D();
                model1.Content = LoadObjFormatFile(path);
                viewport3D.Children.Add(model1);

                // Move keyboard focus to enable arrow + pageup/pagedown camera control
                border3D.Focus();
            }
        }

        /// <summary>
        /// Keys move the camera one step along its normalised view axes. With look (0, 0, -1) and
        /// up (0, 1, 0), dirRight is (1, 0, 0) and dirDown is (0, -1, 0), so PageUp moves by (0, 1,
        /// 0). A sideways step is one unit when up is perpendicular to look.
        /// </summary>
        private void Border3D_KeyDown(object sender, KeyEventArgs e)
        {
            PerspectiveCamera cam = (PerspectiveCamera)viewport3D.Camera;
            Vector3D lookDir = cam.LookDirection;
            lookDir.Normalize();
            Vector3D upDir = cam.UpDirection;
            upDir.Normalize();
            // Right and down are taken from the camera's own axes so the keys move it relative to
            // the current view: Right adds dirRight and Left subtracts it.
            Vector3D dirRight = Vector3D.CrossProduct(lookDir, upDir);
            Vector3D dirDown = Vector3D.CrossProduct(lookDir, dirRight);

            switch (e.Key)
            {
                case Key.Up:
                    cam.Position += lookDir;
                    e.Handled = true;
                    break;
                case Key.Down:
                    cam.Position -= lookDir;
                    e.Handled = true;
                    break;
                case Key.Left:
                    cam.Position -= dirRight;
                    e.Handled = true;
                    break;
                case Key.Right:
                    cam.Position += dirRight;
                    e.Handled = true;
                    break;
                case Key.PageUp:
                    cam.Position -= dirDown;
                    e.Handled = true;
                    break;
                case Key.PageDown:
                    cam.Position += dirDown;
                    e.Handled = true;
                    break;
            }
        }

        private void Border3D_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Border bd = sender as Border;
            if (bd != null)
            {
                // Move the keyboard focus to enable arrow/pageup/pagedown control of the camera
                bd.Focus();
            }
        }

        /// <summary>
        /// Walks the children backwards so removing one does not shift those still to be visited;
        /// visuals whose content is a DirectionalLight stay, keeping the scene lit.
        /// </summary>
        private void ClearViewport()
        {
            for (int i = viewport3D.Children.Count - 1; i >= 0; i--)
            {
                ModelVisual3D model = (ModelVisual3D)viewport3D.Children[i];
                if (!(model.Content is DirectionalLight))
                {
                    viewport3D.Children.Remove(model);
                }
            }
        }

        private Vector3D CalculateNormal(Point3D p0, Point3D p1, Point3D p2)
        {
            Vector3D v0 = new Vector3D(p1.X - p0.X, p1.Y - p0.Y, p1.Z - p0.Z);
            Vector3D v1 = new Vector3D(p2.X - p1.X, p2.Y - p1.Y, p2.Z - p1.Z);
            return Vector3D.CrossProduct(v0, v1);
        }


        /// <summary>
        /// Turns a 1-based .obj face entry into a 0-based index using only the part before the
        /// first slash: 3/1/2 gives 2 and 7 gives 6.
        /// </summary>
        private int GetVertInd(string str)
        {
            int pos = str.IndexOf('/');
            if (pos >= 0)
            {
                return Int32.Parse(str.Remove(pos))-1;
            }
            return Int32.Parse(str) - 1;
        }

        /// <summary>
        /// Reads v lines as positions and f lines as faces into one mesh with one diffuse material,
        /// ignoring every other keyword. Numbers are parsed with the invariant culture, so a
        /// decimal point works whatever the system locale.
        /// </summary>
        private Model3DGroup LoadObjFormatFile(string fileName)
        {
            Model3DGroup mod3dGrp = new Model3DGroup();
            MeshGeometry3D meshGeo = new MeshGeometry3D();
            using (MyStreamReader file = new MyStreamReader(fileName))
            {
                string str;
                while ((str = file.ReadLine()) != null)
                {
                    if (str.Length < 1) continue;

                    int l;
                    // A line ending in a backslash is joined to the next line with a space,
                    // repeatedly, before it is split.
                    while ((l = str.Length - 1) >= 0 && str[l] == '\\')
                    {
                        str = str.Remove(l) + " " + file.ReadLine();
                    }
                    string[] args = MyUtils.SplitArgString(ref str, null);
                    switch (args[0])
                    {
                        case "v":
                            {
                                Point3D p = new Point3D(Double.Parse(args[1], System.Globalization.CultureInfo.InvariantCulture), Double.Parse(args[2], System.Globalization.CultureInfo.InvariantCulture), Double.Parse(args[3], System.Globalization.CultureInfo.InvariantCulture));
                                meshGeo.Positions.Add(p);
                            }
                            break;
                        case "f":
                            {
                                // Triangulate the face as a fan
                                int v_0 = GetVertInd(args[1]);
                                int v_1 = GetVertInd(args[2]);
                                // Each further vertex forms a triangle with the first and the
                                // previous one: f 1 2 3 4 gives (0, 1, 2) and (0, 2, 3).
                                for (int i = 3; i < args.Length; i++)
                                {
                                    int v = GetVertInd(args[i]);
                                    meshGeo.TriangleIndices.Add(v_0);
                                    meshGeo.TriangleIndices.Add(v_1);
                                    meshGeo.TriangleIndices.Add(v);
                                    v_1 = v;
                                }
                            }
                            break;
                    }
                }
            }
            if (meshGeo != null)
            {
                Material mat = new DiffuseMaterial(new SolidColorBrush(Colors.DarkKhaki));
                GeometryModel3D myGeometryModel = new GeometryModel3D(meshGeo, mat);
                mod3dGrp.Children.Add(myGeometryModel);
            }
            return mod3dGrp;
        }
        #endregion Geometry collection

    }
}
