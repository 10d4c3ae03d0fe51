using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Path = System.IO.Path;

using Microsoft.Windows.Controls;

namespace MkMachine
{
	public partial class Window1 : Window
	{
		public Window1()
		{
			InitializeComponent();
			DataContext = this;
		}
			
		//==============================================================

		private void ButtonOk_Click(object sender, RoutedEventArgs e)
		{
			MyGlobals.OkToSave = true;
			Close();
		}

		private void ButtonCancel_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		//==============================================================

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			if (!MyGlobals.OkToSave && MyGlobals.LabelManager.IsDirty())
			{
				MessageBoxResult result = MessageBox.Show("Do you want to exit and lose the changes?", "Label values have been changed", MessageBoxButton.YesNo, MessageBoxImage.Question);
				if (result != MessageBoxResult.Yes)
				{
					e.Cancel = true;
				}
			}
		}

		//==============================================================

		private void Window1_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			switch (e.Key)
			{
				case Key.Enter:
					e.Handled = true;
					EditSelectedLabel(dataGridLabels);
					break;
					
				default:
					e.Handled = false;
					break;
			}
		}

		//==============================================================

		private void Window1_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Escape)
			{
				Close();
			}
		}

		//==============================================================

		private void DataGridLabels_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			DataGrid dataGrid = sender as DataGrid;
			Point p = e.GetPosition(dataGrid);
			HitTestResult hitTest = VisualTreeHelper.HitTest(dataGrid, p);
			if (hitTest != null)
			{
				UIElement uiElement = hitTest.VisualHit as UIElement;
				if (uiElement != null)
				{
					DataGridCell dataGridCell = MyUtils.GetVisualParent<DataGridCell>(uiElement);
					if (dataGridCell != null)
					{
						if (dataGridCell.Column.SortMemberPath == "DG_Value")
						{
							DataGridRow dataGridRow = MyUtils.GetVisualParent<DataGridRow>(dataGridCell);
							if (dataGridRow != null)
							{
								LabelClass labelClass = dataGridRow.Item as LabelClass;
								if (labelClass != null)
								{
									int labelInd = labelClass.DG_Y;
									RunLabelPropsEditDialog(labelInd);
								}
							}
						}
					}
				}
			}
		}

		//==============================================================

		private void ComboBoxProject_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			MyGlobals.ProjectFilterIndex = (sender as ComboBox).SelectedIndex;
			RefreshMainWindow();
		}

		//==============================================================

		private void ComboBoxTargets_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			MyGlobals.TargetFilterIndex = (sender as ComboBox).SelectedIndex;
			RefreshMainWindow();
		}

		//==============================================================

		private void ComboBoxBuilds_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			MyGlobals.BuildFilterIndex = (sender as ComboBox).SelectedIndex;
			RefreshMainWindow();
		}

		//==============================================================

		private void LabelsViewProjectFilter(object sender, FilterEventArgs e)
		{
			LabelClass label = e.Item as LabelClass;
			if (label == null
				||
				(label.ProjectIndex != comboBoxProjects.SelectedIndex)
			   )
			{
				e.Accepted = false;
			}
			else
			{
				e.Accepted = true;
			}
		}

		//==============================================================

		private void DataGridLabels_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
		{
			if (e.EditingElement.Parent is DataGridCell)
			{
				DataGridCell dataGridCell = (DataGridCell)e.EditingElement.Parent;
				dataGridCell.Background = Brushes.Red; 
			}
		}

		//--------------------------------------------------------------
		//--------------------------------------------------------------
		//--------------------------------------------------------------

		public static int PropsW
		{
			get { return propsW; }
			set { propsW = value; }
		}

		//--------------------------------------------------------------

		public static int PropsH
		{
			get { return propsH; }
			set { propsH = value; }
		}

		//==============================================================
		//==============================================================
		//==============================================================

		const string defMarker = "//MMLABEL";
		const string constantsBaseFileName = "AppMkMachineOpts";

		//--------------------------------------------------------------
		//--------------------------------------------------------------
		//--------------------------------------------------------------

		private class ProjectManager
		{
			public bool MakeDepFlag
			{
				get { return makeDepFlag; }
				set { makeDepFlag = value; }
			}

			public List<string> ProjectNames
			{
				get { return projectNames; }
			}

			public List<string> OutputFileNames
			{
				get { return outputFileNames; }
			}

			public List<string> TemplateFileNames
			{
				get { return templateFileNames; }
			}

			public string ConstantsFileName
			{
				get { return constantsFileName; }
				set { constantsFileName = value; }
			}

			public int Count
			{
				get { return projectNames.Count; }
			}

			public int Add(string projectName, string outputFileName, string templateFileName)
			{
				int index = projectNames.IndexOf(projectName);
				if (index < 0)
				{
					index = projectNames.Count;
					projectNames.Add(projectName);
					outputFileNames.Add(outputFileName);
					templateFileNames.Add(templateFileName);
				}
				return index;
			}

			List<string> projectNames = new List<string>();
			List<string> outputFileNames = new List<string>();
			List<string> templateFileNames = new List<string>();
			string constantsFileName = string.Empty;
			bool makeDepFlag = true;
		}

		//--------------------------------------------------------------
		//--------------------------------------------------------------
		//--------------------------------------------------------------

		private static ProjectManager projects = new ProjectManager();
		private static int propsW = -1;
		private static int propsH = -1;

		//==============================================================

		public void LoadFiles()
		{
			// pass1: projects, target and build names
			for (int f = 0; f < MyGlobals.TemplateFileNames.Count; f++)
			{
				LoadTemplateFilePass1(f, MyGlobals.TargetNames, MyGlobals.BuildNames);
			}

			if (projects.Count == 0)
			{
				throw new MyException("No project names defined in template files");
			}

			// load default targets and configs
			if (MyGlobals.TargetNames.Count == 0)
			{
				MyGlobals.TargetNames.Add("TARGET_PC");
				MyGlobals.TargetNames.Add("TARGET_XE");
				MyGlobals.TargetNames.Add("TARGET_PS3");
				MyGlobals.TargetNames.Add("TARGET_WII");
			}
			
			if (MyGlobals.BuildNames.Count == 0)
			{
				MyGlobals.BuildNames.Add("EDITOR");
				MyGlobals.BuildNames.Add("STANDALONE");
				MyGlobals.BuildNames.Add("DEMO");
				MyGlobals.BuildNames.Add("MAGDEMO");
				MyGlobals.BuildNames.Add("FINAL");
			}

			if (MyGlobals.TargetNames.Count == 0)
			{
				throw new MyException("No target names defined in template files");
			}

			if (MyGlobals.BuildNames.Count == 0)
			{
				throw new MyException("No build names defined in template files");
			}

			PropsW = MyGlobals.TargetNames.Count;
			PropsH = MyGlobals.BuildNames.Count;

			// pass2: label values, comments, and exports
			foreach (string templateFileName in MyGlobals.TemplateFileNames)
			{
				LoadTemplateFilePass2(templateFileName);
			}

			// load saved values
			for (int p = 0; p < projects.Count; p++)
			{
				for (int t = 0; t < PropsW; t++)
				{
					LoadHeaderFile(p, t);
				}
			}
			
			LoadConstantsSrcFile(projects.Count - 1);
			
			foreach (LabelClass label in MyGlobals.LabelManager.LabelCollection)
			{
				label.Props.CopyAll(LabelValueSetIds.Current, LabelValueSetIds.Secondary);
			}
		}

		//==============================================================

		public void SaveFiles()
		{
			int cMaxNameLen = 0;

			// save defines
			for (int p = 0; p < projects.Count; p++)
			{
				// calculate longest name for this project
				int dMaxNameLen = 0;
				foreach (LabelClass label in MyGlobals.LabelManager.LabelCollection)
				{
					if (label.ProjectIndex == p)
					{
						if (label.DefineFlag)
						{
							dMaxNameLen = Math.Max(dMaxNameLen, label.Name.Length);
						}
						else
						{
							cMaxNameLen = Math.Max(cMaxNameLen, label.Name.Length);
						}
					}
				}

				for (int t = 0; t < PropsW; t++)
				{
					SaveDefineFile(p, t, dMaxNameLen);
				}
			}

			// save constants
			if (projects.ConstantsFileName != string.Empty)
			{
				SaveConstantsHdrFile(cMaxNameLen);
				SaveConstantsSrcFile(cMaxNameLen);
			}
		}	

		//==============================================================

		public void InitUI()
		{
			//--------------------
			//	Setup window
			//--------------------

			Window1 me = this;

			me.Title = MyUtils.GetProductName();
			
			CollectionViewSource labelCollectionViewSource = (CollectionViewSource)this.Resources["labelCollectionViewSource"];
			labelCollectionViewSource.Source = MyGlobals.LabelManager.LabelCollection;
			labelCollectionViewSource.GroupDescriptions.Add(new PropertyGroupDescription("DG_SectionName"));
			labelCollectionViewSource.Filter += new FilterEventHandler(LabelsViewProjectFilter);

			MyGlobals.ProjectFilterIndex = Math.Max(0, projects.ProjectNames.IndexOf(Properties.Settings.Default.viewFilterProject));
			MyGlobals.TargetFilterIndex = Math.Max(0, MyGlobals.TargetNames.IndexOf(Properties.Settings.Default.viewFilterTarget));
			MyGlobals.BuildFilterIndex = Math.Max(0, MyGlobals.BuildNames.IndexOf(Properties.Settings.Default.viewFilterBuild));

			me.Width = Properties.Settings.Default.windowW;
			me.Height = Properties.Settings.Default.windowH;
			me.Left = Properties.Settings.Default.windowX;
			me.Top = Properties.Settings.Default.windowY;

			//--------------------
			//	Initialize GUI
			//--------------------

			MyUtils.PopulateComboBox(projects.ProjectNames.ToArray(), comboBoxProjects, MyGlobals.ProjectFilterIndex);
			MyUtils.PopulateComboBox(MyGlobals.TargetNames.ToArray(), comboBoxTargets, MyGlobals.TargetFilterIndex);
			MyUtils.PopulateComboBox(MyGlobals.BuildNames.ToArray(), comboBoxBuilds, MyGlobals.BuildFilterIndex);

			//--------------------
			//	Run GUI
			//--------------------

			me.ShowDialog();

			//--------------------
			//	Save values
			//--------------------

			Properties.Settings.Default.viewFilterProject = comboBoxProjects.SelectedItem as string;
			Properties.Settings.Default.viewFilterTarget = comboBoxTargets.SelectedItem as string;
			Properties.Settings.Default.viewFilterBuild = comboBoxBuilds.SelectedItem as string;

			Properties.Settings.Default.windowX = me.Left;
			Properties.Settings.Default.windowY = me.Top;
			Properties.Settings.Default.windowW = me.Width;
			Properties.Settings.Default.windowH = me.Height;
			Properties.Settings.Default.Save();
		}
		
		//==============================================================
		//==============================================================
		//==============================================================

		private void RefreshMainWindow()
		{
			//--------------------
			//	Update file names
			//--------------------

			if (MyGlobals.ProjectFilterIndex >= 0)
			{
				// project
				textBoxTemplateFileName.Text = projects.TemplateFileNames[MyGlobals.ProjectFilterIndex];

				// target
				if (MyGlobals.TargetFilterIndex >= 0)
				{
					textBoxOutputHdrFileName.Text = DefinesFileName(MyGlobals.ProjectFilterIndex, MyGlobals.TargetFilterIndex);
				}

				// constants
				textBoxOutputSrcFileName.Text = ConstantsSrcFileName();
			}

			//--------------------
			//	Update view
			//--------------------

			CollectionViewSource labelCollectionViewSource = this.Resources["labelCollectionViewSource"] as CollectionViewSource;
			if (labelCollectionViewSource != null)
			{
				labelCollectionViewSource.View.Refresh();
			}
		}

		//==============================================================
		//==============================================================
		//==============================================================

		private void RunLabelPropsEditDialog(int labelInd)
		{
			MyGlobals.EditLabelIndex = labelInd;
			LabelClass label = MyGlobals.LabelManager.LabelCollection[labelInd];
			MyGlobals.EditLabel = label;

			// create dialog box
			Window2 dialog = new Window2();

			dialog.WindowStyle = WindowStyle.ToolWindow;
			dialog.Title = "Editing " + label.Name + " properties";

			Point p = PointToScreen(Mouse.GetPosition(this));
			dialog.WindowStartupLocation = WindowStartupLocation.Manual;
			dialog.Left = p.X;
			dialog.Top = p.Y;
			dialog.SizeToContent = SizeToContent.WidthAndHeight;

			// to bind to, the ItemSource has to implement INotifyCollectionChanged so that
			// when it changes, the data grid is notified; ItemCollection doesn't appear to
			// do this, so we create the ObservableCollection<string> class
			MyGlobals.PropsCollection.Clear();

			// create data grid
			DataGrid propsGrid = dialog.dataGridProps;

			// clear column headers
			foreach (DataGridColumn col in propsGrid.Columns)
			{
				col.SortDirection = null;
			}
			propsGrid.Items.SortDescriptions.Clear();
			propsGrid.Items.Refresh();

			// clear grid
			propsGrid.Columns.Clear();
			propsGrid.AutoGenerateColumns = false;

			// create columns

			// data type
			DataGridTextColumn textCol = new DataGridTextColumn();
			textCol.Header = string.Empty;
			textCol.IsReadOnly = true;
			textCol.FontWeight = FontWeights.Bold;
			switch (label.PropsType)
			{
				case LabelClass.LabelPropsTypes.FullProps:
				case LabelClass.LabelPropsTypes.BuildProps:
					textCol.Binding = new Binding("BuildConfigName");
					break;
			}
			propsGrid.Columns.Add(textCol);

			// columns showing values
			for (int a = 0; a < PropsW; a++)
			{
				switch (label.LabelType)
				{
					case LabelClass.LabelValueDataTypes.Int:
					case LabelClass.LabelValueDataTypes.Flt:
					case LabelClass.LabelValueDataTypes.Str:
					case LabelClass.LabelValueDataTypes.Def:
						textCol = new DataGridTextColumn();
						textCol.Header = MyGlobals.TargetNames[a];
						textCol.Binding = new Binding("[" + a + "]");
						propsGrid.Columns.Add(textCol);
						break;
						
					case LabelClass.LabelValueDataTypes.Bool:
					case LabelClass.LabelValueDataTypes.OnOff:
					case LabelClass.LabelValueDataTypes.OneOf:
						DataGridComboBoxColumn comboBoxCol = new DataGridComboBoxColumn();
						comboBoxCol.Header = MyGlobals.TargetNames[a];
						comboBoxCol.ItemsSource = label.OptionalValues;
						comboBoxCol.SelectedItemBinding = new Binding("[" + a + "]");
						propsGrid.Columns.Add(comboBoxCol);
						break;
				}
			}

			// bind to the ObservableCollection
			for (int y = 0; y < PropsH; y++)
			{
				MyGlobals.PropsCollection.Add(label.Props[LabelValueSetIds.Current][y]);
			}
			propsGrid.ItemsSource = MyGlobals.PropsCollection;

			// run dialog
			IInputElement focussedElement = Keyboard.FocusedElement;
			dialog.ShowDialog();

			// remaining code evaluates only when closing the dialog box

			// refresh main window to show new values and colors
			CollectionViewSource labelCollectionViewSource = this.Resources["labelCollectionViewSource"] as CollectionViewSource;
			labelCollectionViewSource.View.Refresh();

			// give focus back to grid so it can keep processing keystrokes
			dataGridLabels.Focus();
			Keyboard.Focus(focussedElement);
		}

		//==============================================================

		private void EditSelectedLabel(DataGrid dataGrid)
		{
			if (dataGrid != null && dataGrid.SelectedCells != null && dataGrid.SelectedCells.Count != 0)
			{
				DataGridCellInfo cellInfo = dataGrid.SelectedCells[0];
				DataGridColumn colInfo = cellInfo.Column;
				if (colInfo != null)
				{
					int displayIndex = colInfo.DisplayIndex;
					if (displayIndex == 1)
					{
						LabelClass label = cellInfo.Item as LabelClass;
						if (label != null)
						{
							int labelIndex = label.DG_Y;
							RunLabelPropsEditDialog(labelIndex);
						}
					}
				}
			}
		}
		
		//==============================================================
		//==============================================================
		//==============================================================

		private string OnOffToBool(string val)
		{
			return val == "OFF" ? "FALSE" : "TRUE";
		}

		//--------------------------------------------------------------

		private string BoolToOnOff(string val)
		{
			return val == "FALSE" ? "OFF" : "ON";
		}

		//--------------------------------------------------------------

		private string FloatToCFloat(string val)
		{
			return CFloatToFloat(val) + "f";
		}

		//--------------------------------------------------------------

		private string CFloatToFloat(string val)
		{
			val = val.TrimEnd('f', 'F');
			if (val.Contains('.'))
			{
				if (!Char.IsDigit(val[val.Length-1]))
				{
					val = val + '0';
				}
			}
			else
			{
				val = val + ".0";
			}
			return val;
		}

		//--------------------------------------------------------------

		private string DefinesFileName(int projectIndex, int targetIndex)
		{
			string fullPath = projects.OutputFileNames[projectIndex];
			string dir = Path.GetDirectoryName(fullPath);
			string fileName = Path.GetFileName(fullPath);
			string platform = MyGlobals.TargetNames[targetIndex];
			string subDir = platform.Substring(platform.IndexOf('_') + 1);
			return dir + "\\" + subDir + fileName;
		}

		//--------------------------------------------------------------

		private string ConstantsHdrFileName()
		{
			string path = projects.ConstantsFileName;
			string ext = ".h";
			return path + "\\" + constantsBaseFileName + ext;
		}

		//--------------------------------------------------------------

		private string ConstantsSrcFileName()
		{
			string path = projects.ConstantsFileName;
			string ext = ".cpp";
			return path + "\\" + constantsBaseFileName + ext;
		}

		//==============================================================

		private void WriteSeperator(MyUtils.MyStreamWriter file)
		{
			file.WriteLine("/////////////////////////////////////////////////////////////////////////////////");
		}

		//--------------------------------------------------------------

		private void WriteWarningText(MyUtils.MyStreamWriter file)
		{
			WriteSeperator(file);
			file.WriteLine("// ***");
			file.WriteLine("// *** This file was generated by an automated tool");
			file.WriteLine("// ***");
			file.WriteLine("// *** DO NOT EDIT THIS FILE BY HAND!");
			file.WriteLine("// *** DO NOT PLACE THIS FILE UNDER SOURCE CONTROL!");
			file.WriteLine("// ***");
			file.WriteLine("// *** Use {0} in interactive mode to edit these values", MyUtils.GetProductName()); 
			file.WriteLine("// ***");
			WriteSeperator(file);
		}

		//--------------------------------------------------------------

		private void UpdateFileIfChanged(string tmpFileName, string outputFileName, string templateFileName, bool setTimesFlag)
		{
			// check if anything has changed
			if (!MyUtils.FilesAreEqual(outputFileName, tmpFileName))
			{
				const int maxRetries = 5;
				const int retrySleepTime = 1000;

				// move tmp file into actual header file's place, but try a few times first
				int i = 0;
				while (true)
				{
					try
					{
						File.Delete(outputFileName);
					}
					catch
					{
						i++;
						if (i == maxRetries)
						{
							string info = MyUtils.FindLocker.Info(outputFileName);
							throw new MyException("File " + outputFileName + " is locked by " + info);
						}
						System.Threading.Thread.Sleep(retrySleepTime);
						continue;
					}
					break;
				}
				File.Move(tmpFileName, outputFileName);

				// on success, set output file's timestamps to same as template file's
				// but only if a build is not in progress, to reduce the number of
				// recompiles caused by calling MkMachine.exe and updating the source file
				if (setTimesFlag && MyGlobals.CmdLineUFlag)
				{
					MyUtils.CopyTimestamp(outputFileName, templateFileName);
				}
			}
			else
			{
				// otherwise delete it
				File.Delete(tmpFileName);
			}
		}

		//==============================================================
		//==============================================================
		//==============================================================

		private void LoadTemplateFilePass1(int templateFileInd, MyUtils.UniqueStringList targetNames, MyUtils.UniqueStringList buildNames)
		{
			string templateFileName = MyGlobals.TemplateFileNames[templateFileInd];
			
			string projectName = string.Empty;
			string outputFileName = string.Empty;
			string constantsName = string.Empty;
			
			bool dependancyFlag = true;
			bool haveConstants = (templateFileInd == 0);
			
			//--------------------

			string fileLine;
			MyUtils.MyStreamReader fileIn = new MyUtils.MyStreamReader(templateFileName);
			
			while ((fileLine = fileIn.ReadLine()) != null)
			{
				//--------------------

				string[] fileLineToks = MyUtils.SplitArgString(fileLine);
				
				if (fileLineToks.Length >= 1)
				{
					string[] fileLineUpperToks = Array.ConvertAll(fileLineToks, s => s.ToUpper());

					switch (fileLineUpperToks[0])
					{
						case "#PROJECT":
							projectName = fileLineToks[1];
							break;

						case "#OUTFILE":
							outputFileName = Path.GetFullPath(Path.GetDirectoryName(templateFileName) + "\\" + fileLineToks[1]);
							break;

						case "#NODEPFILES":
							dependancyFlag = false;
							break;

						case "#CONSTDIR":
							if (!haveConstants)
							{
								fileIn.Error("Constants output directory can only be specified in the first template file");
							}
							constantsName = Path.GetFullPath(Path.GetDirectoryName(templateFileName) + "\\" + fileLineToks[1]);
							break;

						// #targets
						case "#TARGETS":
							bool haveTargets = (targetNames.Count != 0);
							for (int targetInd = 1; targetInd < fileLineUpperToks.Length; targetInd++)
							{
								int prevSize = targetNames.Count;  
								targetNames.Add(fileLineUpperToks[targetInd]);
								if (targetNames.Count != prevSize)
								{
									// new target defined
									if (haveTargets)
									{
										fileIn.Error("New target platforms can only be defined by the first #TARGETS command in the first template file");
									}
									if (!haveConstants)
									{
										fileIn.Error("New target platforms can only be specified in the first template file");
									}
								}
							}

							break;

						// #configs
						case "#CONFIGS":
							bool haveConfigs = (buildNames.Count != 0);
							for (int cfgInd = 1; cfgInd < fileLineUpperToks.Length; cfgInd++)
							{
								int prevSize = buildNames.Count; 
								buildNames.Add(fileLineUpperToks[cfgInd]);
								if (buildNames.Count != prevSize)
								{
									// new config defined
									if (haveConfigs)
									{
										fileIn.Error("New build configs can only be defined by the first #CONFIGS command in the first template file");
									}
									if (!haveConstants)
									{
										fileIn.Error("New build configs can only be specified in the first template file");
									}
								}
							}

							break;
					}
				}
			}

			//--------------------

			fileIn.Close();

			//--------------------
			
			if (projectName.Length == 0)
			{
				throw new MyException(templateFileName + "\n\nNo project name specified");
			}

			if (outputFileName.Length == 0)
			{
				throw new MyException(templateFileName + "\n\nNo output file name specified");
			}

			if (haveConstants)
			{
				if (constantsName == string.Empty)
				{
					throw new MyException(templateFileName + "\n\nConstants output directory must be specified in first template file");
				}
				projects.ConstantsFileName = constantsName;
			}
			
			if (!dependancyFlag)
			{
				projects.MakeDepFlag = dependancyFlag;
			}

			projects.Add(projectName, outputFileName, templateFileName);
		}

		//==============================================================

		private void LoadTemplateFilePass2(string templateFileName)
		{
			string[] boolTypes = new string[2] { "FALSE", "TRUE" }; 
			string[] onOffTypes = new string[2] { "OFF", "ON" };
		
			int projectIndex = 0, sectionIndex = 0;
			int isDefIncludeForTargets = -1, isDefIncludeForBuilds = -1;
			
			LabelClass label = null;
			string exportFileName = null;

			//--------------------

			string fileLine;
			MyUtils.MyStreamReader fileIn = new MyUtils.MyStreamReader(templateFileName);
			
			while ((fileLine = fileIn.ReadLine()) != null)
			{
				//--------------------

				string[] fileLineToks = MyUtils.SplitArgString(fileLine);

				if (fileLineToks.Length >= 1)
				{
					string[] fileLineUpperToks = Array.ConvertAll(fileLineToks, s => s.ToUpper());

					switch (fileLineUpperToks[0])
					{
						// #project projname
						case "#PROJECT":
							projectIndex = projects.ProjectNames.IndexOf(fileLineToks[1]);
							break;

						// #section section
						case "#SECTION":
							sectionIndex = MyGlobals.SectionNames.Add(fileLineToks[1]);
							break;

						// #comment <optional list of target and/or build names> - all else is the comment text
						case "#COMMENT":
							for (int cmtInd = 1; cmtInd < fileLineToks.Length; cmtInd++)
							{
								int cmtInd2 = cmtInd - 1; 
								if (label != null && cmtInd2 < label.Comments.Length)
								{
									label.Comments[cmtInd2] = fileLineToks[cmtInd].Replace("\\n", "\n");
								}
							}
							break;
						
						// #targets <optional list of target names>
						case "#TARGETS":
							isDefIncludeForTargets = 0;
							for (int targetInd = 1; targetInd < fileLineUpperToks.Length; targetInd++)
							{
								isDefIncludeForTargets |= (1 << MyGlobals.TargetNames.IndexOf(fileLineUpperToks[targetInd]));
							}
							break;
						
						// #configs <optional list of configuration names>
						case "#CONFIGS":
							isDefIncludeForBuilds = 0;
							for (int cfgInd = 1; cfgInd < fileLineUpperToks.Length; cfgInd++)
							{
								isDefIncludeForBuilds |= (1 << MyGlobals.BuildNames.IndexOf(fileLineUpperToks[cfgInd]));
							}
							break;

						// #exportdefaults filename
						case "#EXPORTDEFAULTS":
							exportFileName = fileLineToks[1];
							break;

						// #fullpros
						case "#FULLPROPS":
							if (label != null)
								label.PropsType = LabelClass.LabelPropsTypes.FullProps;
							break;

						// #targetpros
						case "#TARGETPROPS":
							if (label != null)
								label.PropsType = LabelClass.LabelPropsTypes.TargetProps;
							break;

						// #buildpros
						case "#BUILDPROPS":
							if (label != null)
								label.PropsType = LabelClass.LabelPropsTypes.BuildProps;
							break;

						// #singleprop
						case "#SINGLEPROP":
							if (label != null)
								label.PropsType = LabelClass.LabelPropsTypes.SingleProp;
							break;

						
						// #define labelname bool default
						// #define labelname onoff default
						// #define labelname int default
						// #define labelname flt default
						// #define labelname string default
						// #define labelname def default
						// #define labelname oneof default optionalvalue [optionalvalue]

						// #constant cppname tunername bool default
						// #constant cppname tunername onoff default
						// #constant cppname tunername int default
						// #constant cppname tunername flt default
						case "#DEFINE":
						case "#CONSTANT":
							bool isDefType = (fileLineUpperToks[0] == "#DEFINE");
							if (!MyUtils.IsValidIdentifier(fileLineToks[1]))
							{
								fileIn.Error("Label name is an invalid C++ identifier");
							}
							else
							{
								switch (fileLineUpperToks[2])
								{
									case "BOOL":
										if (Array.IndexOf(boolTypes, fileLineUpperToks[3]) >= 0)
										{
											MyGlobals.LabelManager.AddLabel(fileLineToks[1], LabelClass.LabelValueDataTypes.Bool, fileLineUpperToks[3], projectIndex, sectionIndex, boolTypes, isDefType, isDefIncludeForTargets, isDefIncludeForBuilds);
										}
										else
										{
											fileIn.Error("Label value is an invalid bool");
										}
										break;
									
									case "ONOFF":
										if (Array.IndexOf(onOffTypes, fileLineUpperToks[3]) >= 0)
										{
											MyGlobals.LabelManager.AddLabel(fileLineToks[1], LabelClass.LabelValueDataTypes.OnOff, fileLineUpperToks[3], projectIndex, sectionIndex, onOffTypes, isDefType, isDefIncludeForTargets, isDefIncludeForBuilds);
										}
										else
										{
											fileIn.Error("Label value is an invalid on/off");
										}
										break;
									
									case "INT":
										if (MyUtils.IsValidInt(fileLineToks[3]))
										{
											MyGlobals.LabelManager.AddLabel(fileLineToks[1], LabelClass.LabelValueDataTypes.Int, fileLineToks[3], projectIndex, sectionIndex, new string[] { string.Empty }, isDefType, isDefIncludeForTargets, isDefIncludeForBuilds);
										}
										else
										{
											fileIn.Error("Label value is an invalid integer");
										}
										break;
									
									case "FLT":
										string f = CFloatToFloat(fileLineToks[3]);
										if (MyUtils.IsValidFloat(f))
										{
											MyGlobals.LabelManager.AddLabel(fileLineToks[1], LabelClass.LabelValueDataTypes.Flt, f, projectIndex, sectionIndex, new string[] { string.Empty }, isDefType, isDefIncludeForTargets, isDefIncludeForBuilds);
										}
										else
										{
											fileIn.Error("Label value is an invalid float");
										}
										break;
									
									case "STRING":
										if (MyUtils.IsValidString(fileLineToks[3]))
										{
											MyGlobals.LabelManager.AddLabel(fileLineToks[1], LabelClass.LabelValueDataTypes.Str, fileLineToks[3], projectIndex, sectionIndex, new string[] { string.Empty }, isDefType, isDefIncludeForTargets, isDefIncludeForBuilds);
										}
										else
										{
											fileIn.Error("Label value is an invalid C++ string literal");
										}
										break;

									case "DEF":
										if (MyUtils.IsValidIdentifier(fileLineToks[3]))
										{
											MyGlobals.LabelManager.AddLabel(fileLineToks[1], LabelClass.LabelValueDataTypes.Def, fileLineToks[3], projectIndex, sectionIndex, new string[] { string.Empty }, isDefType, isDefIncludeForTargets, isDefIncludeForBuilds);
										}
										else 
										{
											fileIn.Error("Label value is an invalid C++ identifier");
										}
										break;

									case "ONEOF":
										int optionalValueCount = fileLineToks.Length - 3;
										MyUtils.UniqueStringList optionalValueKeys = new MyUtils.UniqueStringList();
										for (int ovInd = 0; ovInd < optionalValueCount; ovInd++)
										{
											if (!MyUtils.IsValidIdentifier(fileLineToks[ovInd + 3]))
											{
												fileIn.Error("One or more optional label values is an invalid C++ identifier");
											}
											optionalValueKeys.Add(fileLineToks[ovInd + 3]);
										}
										if (optionalValueKeys.Count != optionalValueCount)
										{
											fileIn.Error("One or more optional label values are duplicates");
										}
										MyGlobals.LabelManager.AddLabel(fileLineToks[1], LabelClass.LabelValueDataTypes.OneOf, fileLineToks[3], projectIndex, sectionIndex, optionalValueKeys.ToArray(), isDefType, isDefIncludeForTargets, isDefIncludeForBuilds);
										break;
										
									default:
										fileIn.Error("Unknown label data type");
										break;
								}

								label = MyGlobals.LabelManager.FindName(fileLineToks[1]);
							}
							break;
						}
					}
				}

			//--------------------

			fileIn.Close();

			//--------------------

			if (exportFileName != null)
			{
				bool writing = true;
				if (File.Exists(exportFileName) && File.GetCreationTime(exportFileName) == File.GetCreationTime(templateFileName))
				{
					writing = false;
				}

				if (writing)
				{
					MyUtils.MyStreamWriter file = new MyUtils.MyStreamWriter(exportFileName);
					
					foreach (LabelClass pLabel in MyGlobals.LabelManager.LabelCollection)
					{
						file.WriteLine("{0},{1}", pLabel.Name, pLabel.DefaultValue);
					}
				
					file.Close();
					
					MyUtils.CopyTimestamp(exportFileName, templateFileName);
				}
			}
		}

		//==============================================================

		private void LoadHeaderFile(int projectIndex, int targetIndex)
		{
			int isDefIncludeForTargets = 1 << targetIndex;
			int isDefIncludeForBuilds = -1;
			
			string fileName = DefinesFileName(projectIndex, targetIndex);
			if (File.Exists(fileName))
			{
				string fileLine;
				MyUtils.MyStreamReader fileIn = new MyUtils.MyStreamReader(fileName);

				while ((fileLine = fileIn.ReadLine()) != null)
				{
					//--------------------

					string[] fileLineToks = MyUtils.SplitArgString(fileLine);

					if (fileLineToks.Length >= 2)
					{
						string[] fileLineUpperToks = Array.ConvertAll(fileLineToks, s => s.ToUpper());

						switch (fileLineUpperToks[0])
						{
							case "#IF":
								string buildName = fileLineUpperToks[4];
								int buildIndex = MyGlobals.BuildNames.IndexOf(buildName);
								if (buildIndex >= 0)
								{
									isDefIncludeForBuilds = 1 << buildIndex;
								}
								else
								{
									isDefIncludeForBuilds = 0;
								}
								break;

							case "#DEFINE":
								bool has_marker = false;
								foreach (string tok in fileLineToks)
								{
									if (tok.Contains(defMarker))
									{
										has_marker = true;
										break;
									}
								}

								if (!has_marker)
								{
									foreach (LabelClass label in MyGlobals.LabelManager.LabelCollection)
									{
										if (label.DefineFlag && label.Name == fileLineToks[1])
										{
											// convert from file's value representation to MkMachine's
											switch (label.LabelType)
											{
												case LabelClass.LabelValueDataTypes.OnOff:
													fileLineToks[2] = BoolToOnOff(fileLineToks[2]);
													break;

												case LabelClass.LabelValueDataTypes.Flt:
													fileLineToks[2] = CFloatToFloat(fileLineToks[2]);
													break;
											}
											
											if (label.ValidateNewLabelValue(fileLineToks[2]))
											{
												label.Props.SetAll(LabelValueSetIds.Secondary, fileLineToks[2], isDefIncludeForTargets, isDefIncludeForBuilds);
											}
											break;
										}
									}
								}
								else
								{
									LabelClass label = MyGlobals.LabelManager.FindDefinesName(fileLineToks[3]);
									if (label != null)
									{
										if (label.ValidateNewLabelValue(fileLineToks[1]))
										{
											label.Props.SetAll(LabelValueSetIds.Secondary, fileLineToks[1], isDefIncludeForTargets, isDefIncludeForBuilds);
										}
									}
								}
								break;
						}
					}
				}

				fileIn.Close();
			}
		}

		//==============================================================

		private void SaveDefineFile(int projectIndex, int targetIndex, int maxNameLen)
		{
			// ouput file name
			string fileName = DefinesFileName(projectIndex, targetIndex);
			string tmpFileName = MyUtils.UniqueFileName(Path.GetDirectoryName(fileName));
			MyUtils.MyStreamWriter file = new MyUtils.MyStreamWriter(tmpFileName);

			// header
			file.WriteLine("#pragma once{0}", Environment.NewLine);
			WriteWarningText(file);
			file.WriteLine(string.Empty);

			//--------------------
			// aliases
			//--------------------

			MyUtils.UniqueStringList aliasTokens = new MyUtils.UniqueStringList();

			foreach (LabelClass label in MyGlobals.LabelManager.LabelCollection)
			{
				if (label.DefineFlag && label.OptionalValues[0].Length != 0)
				{
					if (label.LabelType == LabelClass.LabelValueDataTypes.Bool || label.LabelType == LabelClass.LabelValueDataTypes.OnOff)
					{
						continue;
					}
					string optionalValuesList = string.Join(",", label.OptionalValues);
					aliasTokens.Add(optionalValuesList);
				}
			}

			//--------------------

			int maxAliasNameLen = 0;
			foreach (string aliasLine in aliasTokens)
			{
				string[] aliasLineToks = aliasLine.Split(',');
				foreach (string aliasLineTok in aliasLineToks)
				{
					maxAliasNameLen = Math.Max(maxAliasNameLen, aliasLineTok.Length);
				}
			}
			
			foreach (string aliasLine in aliasTokens)
			{
				string[] aliasLineToks = aliasLine.Split(',');
				for (int aliasInd = 0; aliasInd < aliasLineToks.Length; aliasInd++)
				{
					file.WriteLine("#define {0} {1}", aliasLineToks[aliasInd].PadRight(maxAliasNameLen), aliasInd);
				}
				file.WriteLine(string.Empty);
			}

			//--------------------

			WriteSeperator(file);
			file.WriteLine(string.Empty);

			//--------------------
			// build
			//--------------------

			if (projectIndex == 0)
			{
				string build = string.Empty;

				// set build to default for selected target
				LabelClass bLabel = MyGlobals.LabelManager.FindName(MyGlobals.BuildLabelName);
				if (bLabel != null)
				{
					build = bLabel.Props[LabelValueSetIds.Current, targetIndex, 0];

					// override it to command line option
					if (MyGlobals.CmdLineAFlag)
					{
						if (MyGlobals.CmdLineTarget != string.Empty && MyGlobals.TargetNames.IndexOf(MyGlobals.CmdLineTarget) == targetIndex)
						{
							if (MyGlobals.BuildNames.IndexOf(MyGlobals.CmdLineBuild) >= 0)
							{
								build = MyGlobals.CmdLineBuild;
							}
						}
					}

					file.WriteLine("#define {0} {1}{2}", bLabel.Name, build, Environment.NewLine);
				}
				else
				{
					string templateFileName = Path.GetFullPath(projects.TemplateFileNames[projectIndex]);
					file.Close();
					File.Delete(tmpFileName);
					throw new MyException(MyGlobals.BuildLabelName + " label must be defined in " + templateFileName);
				}

				WriteSeperator(file);
				file.WriteLine(string.Empty);

				//--------------------
				// media
				//--------------------

				LabelClass mLabel = MyGlobals.LabelManager.FindName(MyGlobals.MediaLabelName);
				if (mLabel != null)
				{
					int buildIndex = MyGlobals.BuildNames.IndexOf(build);
					string media = mLabel.Props[LabelValueSetIds.Current, targetIndex, buildIndex];

					// create file
					string mediaFileName = Path.GetDirectoryName(fileName) + "\\" + Path.GetFileNameWithoutExtension(fileName) + "_Media.h";
					MyUtils.MyStreamWriter mediaFile = new MyUtils.MyStreamWriter(mediaFileName);
					mediaFile.WriteLine("#define {0} {1}{2}", mLabel.Name, media, Environment.NewLine);
					mediaFile.Close();
				}
				else
				{
					string templateFileName = Path.GetFullPath(projects.TemplateFileNames[projectIndex]);
					file.Close();
					File.Delete(tmpFileName);
					throw new MyException(MyGlobals.MediaLabelName + " label must be defined in " + templateFileName);
				}
			}

			//--------------------
			//	defines
			//--------------------

			for (int buildIndex = 0; buildIndex < PropsH; buildIndex++)
			{
				file.WriteLine("#if ( {0} == {1} )", MyGlobals.BuildLabelName, MyGlobals.BuildNames[buildIndex]);
				string prevSectionName = null;

				int labelIndex = -1;
				foreach (LabelClass label in MyGlobals.LabelManager.LabelCollection)
				{
					labelIndex++;

					if (!label.DefineFlag || label.ProjectIndex != projectIndex || label.Name == MyGlobals.BuildLabelName)
					{
						continue;
					}

					if (label.SectionName != prevSectionName)
					{
						prevSectionName = label.SectionName;
						file.WriteLine("{0}//*** Section : {1} ***", Environment.NewLine, label.SectionName);
					}

					string name = label.Name.PadRight(maxNameLen + 1);
					string data = label.Props[LabelValueSetIds.Current, targetIndex, buildIndex];
					string text;

					switch (label.LabelType)
					{
						case LabelClass.LabelValueDataTypes.OnOff:
							data = OnOffToBool(data);
							text = name + data;
							break;

						case LabelClass.LabelValueDataTypes.Int:
						case LabelClass.LabelValueDataTypes.OneOf:
							text = name + data;
							break;

						case LabelClass.LabelValueDataTypes.Flt:
							text = name + FloatToCFloat(data);
							break;

						case LabelClass.LabelValueDataTypes.Str:
							text = name + '\"' + data + '\"';
							break;

						case LabelClass.LabelValueDataTypes.Def:
							text = data.PadRight(maxNameLen + 1) + defMarker + ' ' + label.Name;
							break;

						default:
							text = name + data;
							break;
					}
					
					file.WriteLine("#define " + text);
				}

				file.WriteLine("{0}#endif{0}", Environment.NewLine);
			}

			//--------------------
			// end
			//--------------------

			file.Close();

			UpdateFileIfChanged(tmpFileName, fileName, projects.TemplateFileNames[projectIndex], true);

			// create dependancy file
			if (projects.MakeDepFlag)
			{
				string fileNameDep = Path.ChangeExtension(fileName, ".dep");
				File.Copy(fileName, fileNameDep, true);
			}
		}

		//==============================================================

		private void LoadConstantsSrcFile(int projectIndex)
		{
			int isPlatformSpecific = -1;
			int isBuildSpecific = -1;
			
			string fileName = ConstantsSrcFileName();
			if (File.Exists(fileName))
			{
				string fileLine;
				MyUtils.MyStreamReader fileIn = new MyUtils.MyStreamReader(fileName);

				while ((fileLine = fileIn.ReadLine()) != null)
				{
					//--------------------

					string[] fileLineToks = MyUtils.SplitArgString(fileLine, new char[] { ';' });
					
					if (fileLineToks.Length >= 2)
					{
						string[] fileLineUpperToks = Array.ConvertAll(fileLineToks, s => s.ToUpper());

						switch (fileLineUpperToks[0])
						{
							case "#IFDEF":
								string platName = fileLineUpperToks[1];
								int platIndex = MyGlobals.TargetNames.IndexOf(platName);
								if (platIndex >= 0)
								{
									isPlatformSpecific = 1 << platIndex;
								}
								else
								{
									isPlatformSpecific = 0;
								}
								break;

							case "#IF":
								string buildName = fileLineUpperToks[4];
								int buildIndex = MyGlobals.BuildNames.IndexOf(buildName);
								if (buildIndex >= 0)
								{
									isBuildSpecific = 1 << buildIndex;
								}
								else
								{
									isBuildSpecific = 0;
								}
								break;

							case "CONST":
								bool has_marker = false;
								foreach (string tok in fileLineToks)
								{
									if (tok.Contains(defMarker))
									{
										has_marker = true;
										break;
									}
								}

								string name = fileLineToks[2].Substring(2);	// remove "g_"
								if (!has_marker)
								{
									LabelClass label = MyGlobals.LabelManager.FindConstantsName(name);
									if (label != null)
									{
										string value;

										// convert from file's value representation to MkMachine's
										switch (label.LabelType)
										{
											case LabelClass.LabelValueDataTypes.OnOff:
												value = BoolToOnOff(fileLineToks[4]);
												break;

											case LabelClass.LabelValueDataTypes.Flt:
												value = CFloatToFloat(fileLineToks[4]);
												break;

											default:
												value = fileLineToks[4];
												break;
										}

										if (label.ValidateNewLabelValue(value))
										{
											label.Props.SetAll(LabelValueSetIds.Secondary, value, isPlatformSpecific, isBuildSpecific);
										}
									}
								}
								else
								{
									LabelClass label = MyGlobals.LabelManager.FindConstantsName(fileLineToks[5]);
									if (label != null)
									{
										if (label.ValidateNewLabelValue(name))
										{
											label.Props.SetAll(LabelValueSetIds.Secondary, name, isPlatformSpecific, isBuildSpecific);
										}
									}
								}
								break;
						}
					}
				}

				fileIn.Close();
			}
		}

		//==============================================================

		private void SaveConstantsHdrFile(int maxNameLen)
		{
			// ouput file name
			string fileName = ConstantsHdrFileName();
			string tmpFileName = MyUtils.UniqueFileName(Path.GetDirectoryName(fileName));
			MyUtils.MyStreamWriter file = new MyUtils.MyStreamWriter(tmpFileName);

			// header
			file.WriteLine("#pragma once{0}", Environment.NewLine);
			WriteWarningText(file);
			file.WriteLine("{0}namespace MkMachine{0}{1}{0}", Environment.NewLine, "{");

			//--------------------
			//	constants
			//--------------------

			for (int platIndex = 0; platIndex < PropsW; platIndex++)
			{
				file.WriteLine("#ifdef {0}{1}", MyGlobals.TargetNames[platIndex], Environment.NewLine);
				for (int buildIndex = 0; buildIndex < PropsH; buildIndex++)
				{
					file.WriteLine("#if ( {0} == {1} ){2}", MyGlobals.BuildLabelName, MyGlobals.BuildNames[buildIndex], Environment.NewLine);
					
					string prevSectionName = null;

					int labelIndex = -1;
					foreach (LabelClass label in MyGlobals.LabelManager.LabelCollection)
					{
						labelIndex++;

						if (label.DefineFlag)
						{
							continue;
						}

						if (label.SectionName != prevSectionName)
						{
							prevSectionName = label.SectionName;
							file.WriteLine("//*** Section : {0} ***", label.SectionName);
						}
						
						string labelDataType = string.Empty;
						string labelName = label.Name;
						string labelValue = label.Props[LabelValueSetIds.Current, platIndex, buildIndex];
						string trackValue = string.Empty;
						
						switch (label.LabelType)
						{
							case LabelClass.LabelValueDataTypes.Bool:
							case LabelClass.LabelValueDataTypes.OnOff:
								labelDataType = "extern const Bool"; 
								break;
							
							case LabelClass.LabelValueDataTypes.Int:
								labelDataType = "extern const s32";
								break;
							
							case LabelClass.LabelValueDataTypes.Flt:
								labelDataType = "extern const float";
								break;
							
							case LabelClass.LabelValueDataTypes.Str:
								labelDataType = "extern const char*";
								break;
							
							case LabelClass.LabelValueDataTypes.Def:
								labelDataType = "extern const char*";
								trackValue = " " + defMarker + ' ' + labelName;
								labelName = labelValue;
								break;

							case LabelClass.LabelValueDataTypes.OneOf:
								file.Write("enum {0}_type ", labelName);
								file.Write("{0}", "{");

								for (int enumInd = 0; enumInd < label.NumOptionalValues; enumInd++)
								{
									file.Write(" {0}", label.OptionalValues[enumInd]);
									if (enumInd != (label.NumOptionalValues - 1))
									{
										file.Write(",");
									}
								}

								file.Write(" {0};{1}", "}", Environment.NewLine);
								labelDataType = string.Format("extern const {0}_type", labelName);
								break;
						}

						file.WriteLine("{0} g_{1};{2}", labelDataType.PadRight(25), labelName, trackValue);
					}

					//--------------------

					file.WriteLine("{0}#endif{0}", Environment.NewLine);
				}

				file.WriteLine("#endif{0}", Environment.NewLine);
			}

			file.WriteLine("}");

			//--------------------
			// end
			//--------------------

			file.Close();

			UpdateFileIfChanged(tmpFileName, fileName, string.Empty, false);
		}

		//==============================================================

		private void SaveConstantsSrcFile(int maxNameLen)
		{
			// ouput file name
			string fileName = ConstantsSrcFileName();
			string tmpFileName = MyUtils.UniqueFileName(Path.GetDirectoryName(fileName));
			MyUtils.MyStreamWriter file = new MyUtils.MyStreamWriter(tmpFileName);

			// header
			WriteWarningText(file);
			file.WriteLine("{0}#include \"EngineXt.h\"", Environment.NewLine);
			file.WriteLine("#include \"{0}\"{1}", Path.GetFileName(ConstantsHdrFileName()), Environment.NewLine);
			file.WriteLine("{0}namespace MkMachine{0}{1}{0}", Environment.NewLine, "{");

			//--------------------
			//	constants
			//--------------------

			for (int platIndex = 0; platIndex < PropsW; platIndex++)
			{
				file.WriteLine("#ifdef {0}{1}", MyGlobals.TargetNames[platIndex], Environment.NewLine);
				for (int buildIndex = 0; buildIndex < PropsH; buildIndex++)
				{
					file.WriteLine("#if ( {0} == {1} ){2}", MyGlobals.BuildLabelName, MyGlobals.BuildNames[buildIndex], Environment.NewLine);
					
					string prevSectionName = null;

					int labelIndex = -1;
					foreach (LabelClass label in MyGlobals.LabelManager.LabelCollection)
					{
						labelIndex++;

						if (label.DefineFlag)
						{
							continue;
						}

						if (label.SectionName != prevSectionName)
						{
							prevSectionName = label.SectionName;
							file.WriteLine("//*** Section : {0} ***", label.SectionName);
						}
						
						string labelDataType = string.Empty;
						string labelName = label.Name;
						string labelValue = label.Props[LabelValueSetIds.Current, platIndex, buildIndex];
						string trackValue = string.Empty;
						
						switch (label.LabelType)
						{
							case LabelClass.LabelValueDataTypes.OnOff:
								labelDataType = "const Bool";
								labelValue = OnOffToBool(labelValue);
								break;
							
							case LabelClass.LabelValueDataTypes.Bool:
								labelDataType = "const Bool";
								break;
							
							case LabelClass.LabelValueDataTypes.Int:
								labelDataType = "const s32";
								break;
							
							case LabelClass.LabelValueDataTypes.Flt:
								labelDataType = "const float";
								labelValue = FloatToCFloat(labelValue);
								break;

							case LabelClass.LabelValueDataTypes.Str:
								labelDataType = "const char*";
								labelValue = "\"" + labelValue + "\"";
								break;

							case LabelClass.LabelValueDataTypes.Def:
								labelDataType = "const char*";
								trackValue = " " + defMarker + ' ' + labelName;
								labelName = labelValue;
								labelValue = "\"\"";
								break;

							case LabelClass.LabelValueDataTypes.OneOf:
								labelDataType = "const " + labelName + "_type";
								break;
						}

						file.WriteLine("{0} g_{1} = {2};{3}", labelDataType.PadRight(25), labelName.PadRight(maxNameLen), labelValue, trackValue);
					}

					//--------------------

					file.WriteLine("{0}#endif{0}", Environment.NewLine);
				}

				file.WriteLine("#endif{0}", Environment.NewLine);
			}

			file.WriteLine("}");

			//--------------------
			// end
			//--------------------

			file.Close();

			UpdateFileIfChanged(tmpFileName, fileName, string.Empty, false);
		}
	}
}
