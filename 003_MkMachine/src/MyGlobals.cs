/*
 * Holds state that the windows and converters share, as static properties: command-line options,
 * filter and edit selections, the rows of the value grid, the name lists that map grid columns and
 * rows to indexes, and brushes. Callers read and write these values directly. Assigning through a
 * collection setter replaces the instance that every later reader gets.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows.Media;
using MkMachine;


public static class MyGlobals
{
  public static Mutex AppMutex { get; set; }
  public static bool  OkToSave { get; set; }

  public static bool CmdLineAFlag { get; set; }
  public static bool CmdLineUFlag { get; set; }
  public static string CmdLineCStr { get; set; }
  public static string CmdLineTarget { get; set; }
  public static string CmdLineBuild { get; set; }

  public static int ProjectFilterIndex { get; set; }
  /// <summary>
  /// BGConverter passes these two indexes to LabelClass to choose a value cell's background.
  /// </summary>
  public static int TargetFilterIndex { get; set; }
  public static int BuildFilterIndex { get; set; }
  public static int EditLabelIndex { get; set; }
  /// <summary>
  /// BGConverter2 and Window2 call members on EditLabel without first checking it, so it must be
  /// set before that grid is shown.
  /// </summary>
  public static LabelClass EditLabel { get; set; }

  /// <summary>
  /// Rows of the value grid. Window2 indexes this by a row's RowY and by build index, and refreshes
  /// a row by removing its item and inserting it again.
  /// </summary>
  private static ObservableCollection<LabelClass.LabelValueRow> propsCollection
      = new ObservableCollection<LabelClass.LabelValueRow>();
  public static ObservableCollection<LabelClass.LabelValueRow> PropsCollection
  {
    get { return propsCollection; }
    set { propsCollection = value; }
  }

  private static SolidColorBrush myBrush0 = // cream
      new SolidColorBrush(Color.FromRgb(240, 239, 235));
  private static SolidColorBrush myBrush1 = // gray
      new SolidColorBrush(Color.FromRgb(220, 220, 220));
  private static SolidColorBrush myBrush2 = // orange
      new SolidColorBrush(Color.FromRgb(255, 78,   4));
  private static SolidColorBrush myBrush3 = // orange
      new SolidColorBrush(Color.FromRgb(255, 78,   4));
  /// <summary>
  /// MyBrush4 is the fallback background that both converters return for cells they do not colour.
  /// </summary>
  private static SolidColorBrush myBrush4 =   // cream
      new SolidColorBrush(Color.FromRgb(240, 239,  235));

  public static SolidColorBrush MyBrush0 { get { return myBrush0; } }
  public static SolidColorBrush MyBrush1 { get { return myBrush1; } }
  public static SolidColorBrush MyBrush2 { get { return myBrush2; } }
  public static SolidColorBrush MyBrush3 { get { return myBrush3; } }
  public static SolidColorBrush MyBrush4 { get { return myBrush4; } }

  private static string buildLabelName = "ENGINE_BUILD";
  private static string userLabelName  = "USERDEFINE";
  private static string mediaLabelName = "MEDIA";
  private static List<string> templateFileNames = new List<string>();
  private static MyUtils.UniqueStringList targetNames = new MyUtils.UniqueStringList();
  private static MyUtils.UniqueStringList buildNames = new MyUtils.UniqueStringList();
  private static MyUtils.UniqueStringList sectionNames = new MyUtils.UniqueStringList();
  private static LabelClass.LabelManagerClass labelManager
      = new LabelClass.LabelManagerClass();

  public static string BuildLabelName { get { return buildLabelName; } }
  public static string UserLabelName { get { return userLabelName; } }
  public static string MediaLabelName { get { return mediaLabelName; } }

  public static List<string> TemplateFileNames
  {
    get { return templateFileNames; }
    set { templateFileNames = value; }
  }

  /// <summary>
  /// A name's position in TargetNames is the column index, and its position in BuildNames is the
  /// row index, used by the converters and Window2. Reordering either list changes which cell maps
  /// to which value.
  /// </summary>
  public static MyUtils.UniqueStringList TargetNames
  {
    get { return targetNames; }
    set { targetNames = value; }
  }

  public static MyUtils.UniqueStringList BuildNames
  {
    get { return buildNames; }
    set { buildNames = value; }
  }

  public static MyUtils.UniqueStringList SectionNames
  {
    get { return sectionNames; }
    set { sectionNames = value; }
  }

  public static LabelClass.LabelManagerClass LabelManager
  {
    get { return labelManager; }
    set { labelManager = value; }
  }
}
