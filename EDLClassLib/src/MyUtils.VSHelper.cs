using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace EDLClassLib
{
public partial class MyUtils
{
  /// <summary>
  /// Opens a source line in a running Visual Studio, reached by COM automation (late bound).
  /// Where there is no such instance, or no COM, the call does nothing.
  /// </summary>
  public static class VSHelper
  {
    [DllImport("ole32.dll")]
    private static extern int GetRunningObjectTable(int reserved, out IRunningObjectTable prot);

    [DllImport("ole32.dll")]
    private static extern int CreateBindCtx(int reserved, out IBindCtx ppbc);

    /// <summary>
    /// Opens fileName at line in the Visual Studio whose solution is named app. A bare file name
    /// is looked up in the solution's files, listed once into vsFileNames.
    /// </summary>
    public static void VisualStudioGotoFileLine(string app, string fileName, int line, List<string> vsFileNames)
    {
      try
      {
        object dte = FindDte(app);
        if (dte == null)
        {
          return;
        }
        if (!Path.IsPathRooted(fileName))
        {
          if (vsFileNames.Count == 0)
          {
            foreach (object project in (System.Collections.IEnumerable)Get(Get(dte, "Solution"), "Projects"))
            {
              AddFileNames(Get(project, "ProjectItems"), vsFileNames);
            }
          }
          string found = vsFileNames.Find(f => string.Equals(Path.GetFileName(f), Path.GetFileName(fileName), StringComparison.OrdinalIgnoreCase));
          if (found == null)
          {
            return;
          }
          fileName = found;
        }
        Call(Get(dte, "ItemOperations"), "OpenFile", fileName, "{7651A703-06E5-11D1-8EBD-00A0C90F26EA}");
        Call(Get(Get(dte, "ActiveDocument"), "Selection"), "GotoLine", line, true);
        Call(Get(dte, "MainWindow"), "Activate");
      }
      catch (Exception)
      {
        // No Visual Studio to talk to.
      }
    }

    private static object FindDte(string app)
    {
      IRunningObjectTable rot;
      IEnumMoniker monikers;
      IBindCtx ctx;
      GetRunningObjectTable(0, out rot);
      CreateBindCtx(0, out ctx);
      rot.EnumRunning(out monikers);
      IMoniker[] moniker = new IMoniker[1];
      while (monikers.Next(1, moniker, IntPtr.Zero) == 0)
      {
        string name;
        moniker[0].GetDisplayName(ctx, null, out name);
        if (!name.StartsWith("!VisualStudio.DTE"))
        {
          continue;
        }
        object dte;
        rot.GetObject(moniker[0], out dte);
        string solution = (string)Get(Get(dte, "Solution"), "FullName");
        if (string.Equals(Path.GetFileNameWithoutExtension(solution), app, StringComparison.OrdinalIgnoreCase))
        {
          return dte;
        }
      }
      return null;
    }

    private static void AddFileNames(object projectItems, List<string> vsFileNames)
    {
      if (projectItems == null)
      {
        return;
      }
      foreach (object item in (System.Collections.IEnumerable)projectItems)
      {
        vsFileNames.Add((string)Get(item, "FileNames", (short)1));
        AddFileNames(Get(item, "ProjectItems"), vsFileNames);
        object subProject = Get(item, "SubProject");
        if (subProject != null)
        {
          AddFileNames(Get(subProject, "ProjectItems"), vsFileNames);
        }
      }
    }

    private static object Get(object target, string name, params object[] args)
    {
      return target.GetType().InvokeMember(name, BindingFlags.GetProperty, null, target, args);
    }

    private static object Call(object target, string name, params object[] args)
    {
      return target.GetType().InvokeMember(name, BindingFlags.InvokeMethod, null, target, args);
    }
  }
}
}
