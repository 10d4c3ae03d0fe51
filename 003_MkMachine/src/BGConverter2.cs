/*
 * Colours a cell of the value grid for the label being edited (MyGlobals.EditLabel). The column
 * header text is looked up in TargetNames and the row's build name in BuildNames, and these two
 * positions pick the brush. A header or build name not in those lists, or a row whose item is not
 * a LabelValueRow, falls back to MyBrush4.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Microsoft.Windows.Controls;

namespace MkMachine
{
  public class BGConverter2 : IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter,
        System.Globalization.CultureInfo culture)
    {
      DataGridCell cell = values[0] as DataGridCell;
      if (cell != null)
      {
        // The header text must match a target name exactly, because IndexOf compares whole
        // strings.
        int colIndex = MyGlobals.TargetNames.IndexOf(cell.Column.Header.ToString());
        if (colIndex >= 0)
        {
          DataGridRow row = MyUtils.GetVisualParent<DataGridRow>(cell);
          if (row != null)
          {
            LabelClass.LabelValueRow item = row.Item as LabelClass.LabelValueRow;
            if (item != null)
            {
              int rowIndex = MyGlobals.BuildNames.IndexOf(item.BuildConfigName);
              if (rowIndex >= 0)
              {
                return MyGlobals.EditLabel.DG_ValueBackgroundColour(colIndex, rowIndex);
              }
            }
          }
        }
      }

      return MyGlobals.MyBrush4;
    }

    public object[] ConvertBack(object value, Type[] targetTypes,
        object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
