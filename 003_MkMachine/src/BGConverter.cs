/*
 * Picks the background brush for a DataGrid cell in a WPF multi-binding. Only cells in the column
 * whose SortMemberPath is DG_Value are coloured, by their row's LabelClass item and the current
 * target and build filter indexes. Any other cell, or one whose row or item cannot be found, gets
 * MyBrush4.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Microsoft.Windows.Controls;

namespace MkMachine
{
  public class BGConverter : IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter,
        System.Globalization.CultureInfo culture)
    {
      DataGridCell cell = values[0] as DataGridCell;
      if (cell != null && cell.Column.SortMemberPath == "DG_Value")
      {
        // The row, and so the bound item, is found by walking up the visual tree from the cell.
        DataGridRow row = MyUtils.GetVisualParent<DataGridRow>(cell);
        if (row != null)
        {
          LabelClass label = row.Item as LabelClass;
          if (label != null)
          {
            return label.DG_ValueBackgroundColour(MyGlobals.TargetFilterIndex,
                                                  MyGlobals.BuildFilterIndex);
          }
        }
      }
      return MyGlobals.MyBrush4;
    }

    public object[] ConvertBack(object value, Type[] targetTypes,
        object parameter, System.Globalization.CultureInfo culture)
    {
      // The brush is display-only, so there is nothing to convert back.
      throw new NotSupportedException();
    }
  }
}
