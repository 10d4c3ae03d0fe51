using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace EDLClassLib
{
  /// <summary>
  /// TreeView helpers that reach items whose containers have not been made yet.
  /// </summary>
  public static class MyTreeView
  {
    public static void ClearTreeViewSelection(TreeView treeView)
    {
      object selected = treeView.SelectedItem;
      if (selected != null)
      {
        TreeViewItem tvi = GetTreeViewItem(treeView, selected);
        if (tvi != null)
        {
          tvi.IsSelected = false;
        }
      }
    }

    /// <summary>
    /// Finds the container of item anywhere under container, expanding and generating the levels
    /// on the way; null when the item is not there.
    /// </summary>
    public static TreeViewItem GetTreeViewItem(ItemsControl container, object item)
    {
      if (container == null)
      {
        return null;
      }
      if (container.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
      {
        container.UpdateLayout();
      }
      TreeViewItem tvi = container.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
      if (tvi != null)
      {
        return tvi;
      }
      foreach (object child in container.Items)
      {
        TreeViewItem childItem = container.ItemContainerGenerator.ContainerFromItem(child) as TreeViewItem;
        if (childItem == null || childItem.Items.Count == 0)
        {
          continue;
        }
        bool wasExpanded = childItem.IsExpanded;
        childItem.IsExpanded = true;
        childItem.ApplyTemplate();
        childItem.UpdateLayout();
        TreeViewItem found = GetTreeViewItem(childItem, item);
        if (found != null)
        {
          return found;
        }
        childItem.IsExpanded = wasExpanded;
      }
      return null;
    }

    public static void SelectItem(TreeView treeView, object item)
    {
      TreeViewItem tvi = GetTreeViewItem(treeView, item);
      if (tvi != null)
      {
        tvi.IsSelected = true;
        tvi.BringIntoView();
      }
    }
  }
}
