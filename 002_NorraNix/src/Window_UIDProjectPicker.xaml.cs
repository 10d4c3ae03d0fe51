/*
 * Dialog that lists UID projects. When one is selected, it looks up that project's database in the
 * project file, records the project name, server and database on the shared TestFramework.tests
 * object, and reloads its UID database from them. The window closes after any project selection,
 * whether or not loading succeeded, and also on Escape.
 */
namespace NorraNix
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using EDLClassLib;

    /// <summary>
    /// Interaction logic for Window_UIDProjectPicker.xaml
    /// </summary>
    public partial class Window_UIDProjectPicker : Window
    {
        public Window_UIDProjectPicker()
        {
            InitializeComponent();

            listView1.Focus();      // focus keyboard on listview (for escape handling)
        }

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // Items that are not UIDProject instances are ignored, and the window stays open.
                UIDProjects.UIDProject project = e.AddedItems[0] as UIDProjects.UIDProject;
                if (project != null)
                {
                    string dbServer, dbName;
                    UIDProjects.DbaseInfo(project.ProjectFile, out dbServer, out dbName);
                    // Both values must be found; otherwise the shared project settings and the UID
                    // map are left as they were.
                    if (dbServer != null && dbName != null)
                    {
                        TestFramework.tests.UIDProjectName = project.ProjectName;
                        TestFramework.tests.UIDDBServer = dbServer;
                        TestFramework.tests.UIDDBName = dbName;

                        // Populate clears the existing map first, so a failed load here leaves the
                        // shared UID map empty.
                        if (!TestFramework.tests.UidDbase.Populate(TestFramework.tests.UIDDBServer, TestFramework.tests.UIDDBName))
                        {
                            MyUtils.WarningDialog("Failed to retrieve any UIDs from database");
                        }
                    }
                    else { MyUtils.WarningDialog("Unable to get database info for project"); }

                    Close();
                }
            }
        }

        private void ListView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }
    }
}
