using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace EDLClassLib
{
public partial class MyUtils
{
  #region Inline Classes

  public class MyStreamReader : StreamReader
  {
    private int lineNum;
    private string fileName;

    public MyStreamReader(string fileName) : base(fileName)
    {
      this.fileName = fileName;
      this.lineNum = 0;
    }

    public int LineNum
    {
      get { return lineNum; }
    }

    /// <summary>
    /// Counts each line read so that Error can report the line; only reads through ReadLine are
    /// counted.
    /// </summary>
    public override string ReadLine()
    {
      lineNum++;
      return base.ReadLine();
    }

    public void Error(string errorMsg)
    {
      throw new MyException(
          "File: " + fileName +
          "\nLine: " + lineNum.ToString() +
          "\n\n" + errorMsg);
    }
  }

  public class MyStreamWriter : StreamWriter
  {
    private int lineNum;
    private string fileName;

    public MyStreamWriter(string fileName) : base(fileName)
    {
      this.fileName = fileName;
      this.lineNum = 0;
    }

    public int LineNum
    {
      get { return lineNum; }
    }

    /// <summary>
    /// Only this format overload advances LineNum; other WriteLine overloads write without
    /// counting.
    /// </summary>
    public override void WriteLine(string format, params object[] arg)
    {
      lineNum++;
      base.WriteLine(format, arg);
    }

    public void Error(string errorMsg)
    {
      throw new MyException(
          "File: " + fileName +
          "\nLine: " + lineNum.ToString() +
          "\n\n" + errorMsg);
    }
  }

  /// <summary>
  /// List that ignores duplicates: Add returns the index of an existing equal string, or the new
  /// index when appended. A call typed as List&lt;string&gt; reaches the base Add instead.
  /// </summary>
  public class UniqueStringList : List<string>
  {
    public int Add(string str)
    {
      int index = IndexOf(str);
      if (index < 0)
      {
        index = Count;
        base.Add(str);
      }

      return index;
    }
  }

  // This class finds programs that are locking a file.
  // Requires the Sysinternals handle.exe in the utils folder.
  public class FindLocker
  {
    [DllImport("kernel32.dll")]
    public static extern uint QueryDosDevice(string lpDeviceName,
                                             StringBuilder lpTargetPath,
                                             int ucchMax);

    /// <summary>
    /// Returns the image names of processes holding the file, each followed by ", ", or an empty
    /// string when handle.exe is missing or finds nothing.
    /// </summary>
    public static string Info(string fileName)
    {
      string info = string.Empty;

      string utilsFolder = "x:\\enginext\\utils";
      string pathName = Path.Combine(utilsFolder, "handle.exe");
      if (File.Exists(pathName))
      {
        //We generate the real path when the path is symbolically linked to another place
        fileName = GetRealPath(fileName);
        Process handleProcess = new Process();
        handleProcess.StartInfo.FileName = pathName;
        handleProcess.StartInfo.Arguments = "\"" + fileName + "\"";
        handleProcess.StartInfo.UseShellExecute = false;
        handleProcess.StartInfo.RedirectStandardOutput = true;
        handleProcess.Start();

        // Get all the lines that have the pattern "pid:" from the output and collect
        // their process names
        string data;
        while ((data = handleProcess.StandardOutput.ReadLine()) != null)
        {
          if (data.Contains("pid:"))
          {
            // format of data is:
            //      gmake.exe      pid: 10752   86C: File  (r-d)   X:\enginext
            //      explorer.exe   pid: 7216    10C: File  (RW-)   X:\enginext\_mslink\PC\UserDoc
            // so split string and take the first word
            string[] lockers = SplitArgString(data, null);
            info += lockers[0] + ", ";
          }
        }
        // The output is read to its end first, so an output larger than the pipe buffer
        // cannot keep the process from exiting.
        handleProcess.WaitForExit();
        handleProcess.Dispose();
      }

      return info;
    }

    /// <summary>
    /// Turns a drive letter mapped to a folder into its target path, e.g. when QueryDosDevice gives
    /// \??\C:\work for X:, the path X:\a becomes C:\work\a. The first four characters removed are
    /// that \??\ prefix.
    /// </summary>
    private static string GetRealPath(string path)
    {
      string realPath = path;
      StringBuilder pathInformation = new StringBuilder(512);
      string drive = Path.GetPathRoot(realPath).Replace("\\", string.Empty);

      if (QueryDosDevice(drive, pathInformation, 512) != 0)
      {
        if (pathInformation.ToString().Contains("\\??\\"))
        {
          string realRoot = pathInformation.ToString().Remove(0, 4);
          realPath = Path.Combine(realRoot,
                                  realPath.Replace(Path.GetPathRoot(realPath),
                                                   string.Empty));
        }
      }

      return realPath;
    }

  }

  #endregion

  #region Simple Functions

  public static string GetProductName()
  {
    return Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location);
  }

  /// <summary>
  /// Build counts days from 1 January 2000 and Revision counts two-second steps since midnight,
  /// e.g. Build 1 and Revision 1800 give 2 January 2000 at 01:00:00. 864000000000 ticks is one day
  /// and 20000000 ticks is two seconds.
  /// </summary>
  public static Version GetProductVersion(out string timeStamp)
  {
    // The entry assembly is the program, whose version the About and error boxes show.
    Assembly assemblyObj = Assembly.GetEntryAssembly();
    Version versionNum = assemblyObj.GetName().Version;

    /* apply component assignments from
        http://msdn.microsoft.com/en-us/library/system.version.aspx
       "The [major] and [minor] components typically represent a significant
        develoment or release of the software. The [build] number is typically
        changed when even a minor release is being initiated. The [revision]
        number is typically changed when a new build has been created to fix a
        previous build."
       where build (days) = number of days since 1/1/2000 (dd/mm/yy) and
       revision (seconds) = number of seconds since midnight, divided by 2 */
    DateTime buildDate =
        new DateTime(2000, 1, 1)
            .Add(new TimeSpan(864000000000L * versionNum.Build +  // 100's ns (10,000,000)/sec
                              20000000L * versionNum.Revision));  // 100's ns (10,000,000)/sec

    // set timestamp
    timeStamp = buildDate.ToString();

    // return version number based on days since 1/1/2000 and
    // seconds since midnight, divided by 2
    return versionNum;
  }

  /// <summary>
  /// True while the code runs inside a designer rather than the program.
  /// </summary>
  public static bool IsInDesignMode
  {
    get { return System.ComponentModel.DesignerProperties.GetIsInDesignMode(new DependencyObject()); }
  }

  /// <summary>
  /// Shows a warning box titled with the product name.
  /// </summary>
  public static void WarningDialog(string msg)
  {
    MessageBox.Show(msg, GetProductName(), MessageBoxButton.OK, MessageBoxImage.Warning);
  }

  /// <summary>
  /// Shows a warning box titled with the product name and returns Yes or No.
  /// </summary>
  public static MessageBoxResult WarningYesNoDialog(string msg)
  {
    return MessageBox.Show(msg, GetProductName(), MessageBoxButton.YesNo, MessageBoxImage.Warning);
  }

  /// <summary>
  /// Parses a float written with '.' as the decimal point, whatever the machine's culture.
  /// </summary>
  public static float FloatParse(string str)
  {
    return float.Parse(str, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
  }

  /// <summary>
  /// Reads a whole file; several threads may read the same file at once.
  /// </summary>
  public static byte[] ReadBinaryFile(string fileName)
  {
    return File.ReadAllBytes(fileName);
  }

  public static int ExecDosCmd(string cmdString)
  {
    Process cmd = new Process();
    cmd.EnableRaisingEvents = false;

    cmd.StartInfo.CreateNoWindow = true;
    cmd.StartInfo.WindowStyle |= ProcessWindowStyle.Hidden;

    cmd.StartInfo.FileName = "CMD.exe";
    cmd.StartInfo.Arguments = "/C " + cmdString;
    cmd.Start();

    // A command still running after the 10-second wait is killed, so ExitCode can be read.
    if (!cmd.WaitForExit(10 * 1000))   // wait up to 10 seconds
    {
      cmd.Kill();
      cmd.WaitForExit();
    }
    int exitCode = cmd.ExitCode;
    cmd.Dispose();
    return exitCode;
  }

  /* string[] args = SplitArgString(commandLine, altDelimiters);
   * Splits a command line (usually args[0]) into component arguments and
   * returns them as a string array. Contiguous delimiters are collapsed
   * and delimiters inside quotes are ignored, so a quoted argument may
   * contain spaces.
   */
  public static string[] SplitArgString(string commandLine, char[] extraDelims)
  {
    // Delimiters are overwritten in place with a line-feed marker and the string is then split on
    // it, so a line feed already in the input also splits.
    char[] ca = commandLine.ToCharArray();
    int qmode = 0;
    int q0 = 0;
    int q1 = 0;
    bool lastcwasdelim = true;

    for (int i = 0; i < ca.Length; i++)
    {
      char c = ca[i];
      bool isquote = IsQuote(c);
      bool isdelim = IsDelim(c, extraDelims);

      switch (qmode)
      {
        case 0:
        {
          // no quotes detected
          if (isquote && lastcwasdelim)
          {
            q0 = i;                    // found a quote
            q1 = 1;
            qmode = 1;
            break;
          }

          if (isdelim)                      // found a delim
          {                                 // set delim to string terminator
            ca[i] = (char)0x0a;
            lastcwasdelim = true;
          }
          else
          {
            lastcwasdelim = false;
          }
          break;
        }

        case 1:
        {
          // quote detected, look for closing quote
          if (isquote)
          {
            q1++;                           // found a quote
            if (i == ca.Length - 1 ||       // we are the last char...or
                IsDelim(ca[i + 1], extraDelims))       // ...next char is delimiter
            {
              // The quote closes only when the count, including the opening quote, is even and it
              // is followed by a delimiter or the end, so doubled quotes inside stay in the text.
              // An unclosed quote keeps its opening quote character.
              if ((q1 & 1) == 0)   // quote is terminating, match quote counts
              {
                ca[q0] = (char)0x0a;  // terminate at opening quote
                ca[i] = (char)0x0a;   // terminate at closing quote too
                qmode = 0;
                lastcwasdelim = true;
              }
            }
          }
          break;
        }
        default:
          break;
      }     // end switch qmode
    }

    string s = new string(ca);
    return s.Split(new char[] { (char)0x0a },
                   StringSplitOptions.RemoveEmptyEntries);
  }

  public static string[] SplitArgString(string commandLine)
  {
    return SplitArgString(commandLine, null);
  }

  public static string[] SplitArgString(ref string commandLine)
  {
    return SplitArgString(commandLine, null);
  }

  public static string[] SplitArgString(ref string commandLine, char[] extraDelims)
  {
    return SplitArgString(commandLine, extraDelims);
  }

  public static T GetVisualParent<T>(UIElement element) where T : UIElement
  {
    while (element != null)
    {
      T correctlyTyped = element as T;
      if (correctlyTyped != null) return correctlyTyped;
      element = VisualTreeHelper.GetParent(element) as UIElement;
    }

    return null;
  }

  public static T GetVisualChild<T>(Visual parent) where T : Visual
  {
    T child = default(T);

    // Depth-first search that returns the first match found under the first child holding one, or
    // null when there is none.
    int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
    for (int i = 0; i < numVisuals; i++)
    {
      Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
      child = v as T;
      if (child == null)
      {
        child = GetVisualChild<T>(v);
      }

      if (child != null)
      {
        break;
      }
    }

    return child;
  }

  public static void PopulateComboBox(string[] namesList, ComboBox comboBox,
                                      int selectedIndex)
  {
    comboBox.Items.Clear();
    foreach (string name in namesList)
    {
      comboBox.Items.Add(name);
    }

    // An index past the end leaves the selection unchanged; a negative index clears it.
    if (selectedIndex < comboBox.Items.Count)
    {
      comboBox.SelectedIndex = selectedIndex;
    }
  }

  public static bool IsValidFloat(string str)
  {
    float valueFound;
    return float.TryParse(str,out valueFound);
  }

  public static bool IsValidInt(string str)
  {
    int valueFound;
    return int.TryParse(str, out valueFound);
  }

  public static bool IsValidIdentifier(string str)
  {
    // The match is unanchored, so it is compared with the whole input; "a1" passes, while "1a" and
    // "" fail.
    const string strRegex = @"[_A-Za-z][_A-Za-z0-9]*";
    Regex r = new Regex(strRegex);
    Match m = r.Match(str);
    return m.Success && m.ToString() == str;
  }

  public static bool IsValidString(string str)
  {
    // An empty string is refused: its header line could not be read back.
    return str.Length > 0 && (str.IndexOfAny(new char[] { '/', '"' }) < 0);
  }

  public static bool FilesAreEqual(string fileName1, string fileName2)
  {
    bool result = true;

    FileInfo fileInfo1 = new FileInfo(fileName1);
    FileInfo fileInfo2 = new FileInfo(fileName2);

    // Two missing files count as equal.
    if (fileInfo1.Exists || fileInfo2.Exists)
    {
      if (fileInfo1.Exists != fileInfo2.Exists ||
          fileInfo1.Length != fileInfo2.Length)
      {
        result = false;
      }
      else
      {
        // Compares eight bytes per step; the buffers are reused, so on the last short read both
        // hold the same stale tail, because the lengths match.
        int count = (int)Math.Ceiling((double)fileInfo1.Length / 8);
        byte[] buf1 = new byte[8];
        byte[] buf2 = new byte[8];
        using (FileStream stream1 = fileInfo1.OpenRead())
        using (FileStream stream2 = fileInfo2.OpenRead())
        {
          for (int i = 0; i < count; i++)
          {
            stream1.Read(buf1, 0, 8);
            stream2.Read(buf2, 0, 8);
            if (BitConverter.ToInt64(buf1, 0) != BitConverter.ToInt64(buf2, 0))
            {
              result = false;
              break;
            }
          }
        }
      }
    }

    return result;
  }

  public static string UniqueFileName(string path)
  {
    string fileName;
    do
    {
      // Random names are drawn until one does not exist; the file is not created, so the name is
      // not reserved.
      fileName = System.IO.Path.GetRandomFileName();
      if (path != null)
      {
        fileName = path + "\\" + fileName;
      }
    }
    while (File.Exists(fileName));

    return fileName;
  }

  public static void CopyTimestamp(string dstFileName, string srcFileName)
  {
    File.SetCreationTime(dstFileName, File.GetCreationTime(srcFileName));
    File.SetLastWriteTime(dstFileName, File.GetLastWriteTime(srcFileName));
    File.SetLastAccessTime(dstFileName, File.GetLastAccessTime(srcFileName));
  }

  #endregion

  #region Private Functions

  private static bool IsQuote(char c)
  {
    return (c == '\"');
  }

  private static bool IsDelim(char c, char[] extraDelims)
  {
    return (" \t,".IndexOf(c) >= 0 ||
            (extraDelims != null && Array.IndexOf(extraDelims, c) >= 0));
  }

  #endregion

}

/// <summary>
/// The line-counting reader under its top-level name.
/// </summary>
public class MyStreamReader : MyUtils.MyStreamReader
{
  public MyStreamReader(string fileName) : base(fileName)
  {
  }
}
}
