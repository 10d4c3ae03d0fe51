/*
 * Shared helpers and state for the tree-view controls: it checks label text against two character
 * sets and reads labels out of longer text. It also applies the common RadTreeView setup, clears
 * or expands branches, reads the selection, and holds the flag for which tree a drag began in. A
 * drag query handler writes DragSourceTree, and the thread tree's drag-end handler reads it to
 * choose between adding and moving an instruction.
 */
using static NorraNix.TestFramework;
using System;
using System.Text;
using System.Windows;
using Telerik.Windows.Controls;
using System.Windows.Controls;


namespace NorraNix
{
  public static class Global
  {
    /// <summary>
    /// Starts with a capacity of 1024 * 64 = 65536 characters; a StringBuilder still grows past
    /// that when more is appended.
    /// </summary>
    public static StringBuilder GlbRecBuf = new StringBuilder(1024 * 64);
    /// <summary>
    /// Label rule: the first character must be an ASCII letter or underscore, and later characters
    /// may also be ASCII digits.
    /// </summary>
    public static string ValidFirstChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz_";
    public static string ValidNextChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz_0123456789";

    /// <summary>
    /// Holds its value across drags until the next drag query overwrites it, and is shared by every
    /// tree view.
    /// </summary>
    public static TreeSourceFlags DragSourceTree = TreeSourceFlags.None;

    /// <summary>
    /// Returns true for null, empty, or any character outside the sets; for example "_a1" is good,
    /// while "1a" and "a-b" are bad.
    /// </summary>
    public static bool IsBadLabel(string name)
    {
      if (name == null) return true;
      if (name.Length == 0) return true;
      if (ValidFirstChars.IndexOf(name.Substring(0, 1)) < 0) return true;
      for (int i = 1; i < name.Length; i++)
      {
        if (ValidNextChars.IndexOf(name.Substring(i, 1)) < 0) return true;
      }
      return false;
    }

    /// <summary>
    /// Returns the longest valid label starting at start, or null when none starts there; in "x =
    /// abc1+2" from start 4 it scans a, b, c, 1, stops at '+', and returns "abc1". A start at or
    /// past the end also gives null.
    /// </summary>
    public static string GetLabel(string text, int start)
    {
      int count = 0;
      for (int i = start; i < text.Length; i++)
      {
        // tmp keeps the count from before this character, so an unchanged count means the
        // character is invalid and the label ends.
        int tmp = count;
        if (i == start)
        {
          count += ValidFirstChars.IndexOf(text[i]) >= 0 ? 1 : 0;
        }
        else
        {
          count += ValidNextChars.IndexOf(text[i]) >= 0 ? 1 : 0;
        }
        if (count == tmp) break;
      }
      if (count == 0) return null;
      return text.Substring(start, count);
    }
    /// <summary>
    /// Callers override IsEditable and AllowDrop after this call, so those two values here are only
    /// defaults.
    /// </summary>
    public static void TreeView_CommonInit(RadTreeView tv)
    {
      tv.IsEditable = true;
      tv.SelectionMode = System.Windows.Controls.SelectionMode.Single;
      tv.BringIntoViewMode = Telerik.Windows.Controls.BringIntoViewMode.HeaderAndItems;
      tv.IsLineEnabled = true;
      tv.IsRootLinesEnabled = true;

      tv.IsDragDropEnabled = true;
      tv.IsDragPreviewEnabled = true;
      tv.IsDragTooltipEnabled = false;
      tv.AllowDrop = true;
      // While a dragged item is held over a collapsed node for 2 seconds, that node expands.
      TimeSpan ts = TimeSpan.FromSeconds(2.0);
      tv.DropExpandDelay = ts;


      // Type-ahead search in the tree matches against each item's Name property.
      Telerik.Windows.Controls.TextSearch.SetTextPath(tv, "Name");
      Telerik.Windows.Controls.Animation.AnimationManager.SetIsAnimationEnabled(tv, false);

    }
    public static void TreeView_CommonReset(RadTreeView tv)
    {
      tv.SelectedItems.Clear();
    }

    /// <summary>
    /// branchPath is separated by "|". expandTest sets IsExpanded directly, so false collapses the
    /// branch. When no item matches, it returns null and changes nothing.
    /// </summary>
    public static RadTreeViewItem TreeView_ExpandBranch(RadTreeView tv, string branchPath, bool expandTest, bool select = false)
    {
      RadTreeViewItem rtvi = tv.GetItemByPath(branchPath, "|");
      if (rtvi != null)
      {
        rtvi.IsExpanded = expandTest;
        if (select) rtvi.IsSelected = true;
      }
      return rtvi;
    }

    /// <summary>
    /// Returns the first selected item, or null for a null tree or an empty selection.
    /// </summary>
    public static object GetSelObj(RadTreeView tv)
    {
      object obj = null;
      if ((tv != null) && (tv.SelectedItems.Count != 0))
        obj = tv.SelectedItems[0];
      return obj;
    }

  }
}
