/*
 * Edits one label's values in a DataGrid bound to MyGlobals.PropsCollection, with target names as
 * columns and build configurations as rows. A finished cell edit is validated and then spread
 * through SetAll according to the label's props type: to every cell, to one target's column or to
 * one build's row. The affected rows are then refreshed. A right-click records the cell under the
 * pointer, so the context-menu fill commands know which value to copy and where. Enter or Escape
 * closes the window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Windows.Controls;

namespace MkMachine
{
  public partial class Window2 : Window
  {
    public Window2()
    {
      InitializeComponent();

      this.SkipRightClick = false;
    }

    private bool SkipRightClick { get; set; }
    /// <summary>
    /// RightClickX is the target column of the last right-clicked value cell, or -1 if the click
    /// missed one. RightClickY is that row's RowY, an index into PropsCollection.
    /// </summary>
    private int RightClickX { get; set; }
    private int RightClickY { get; set; }

    /// <summary>
    /// Refreshes rows startRow to endRow inclusive by removing each item and inserting it again at
    /// the same index. The resulting remove and add notifications make the grid rebuild the row, so
    /// its background converters run again. Both indexes must lie within PropsCollection.
    /// </summary>
    private void ForceRowToUpdate(int startRow, int endRow)
    {
      for (int i = startRow; i <= endRow; i++)
      {
        LabelClass.LabelValueRow row = MyGlobals.PropsCollection[i];
        MyGlobals.PropsCollection.RemoveAt(i);
        MyGlobals.PropsCollection.Insert(i, row);
      }
    }

    #region Event Handlers

    private void Window2_KeyDown(object sender, KeyEventArgs e)
    {
      switch (e.Key)
      {
        case Key.Enter:
        case Key.Escape:  Close();  break;
      }
    }

    private void MyDataGridProps_CurrentCellChanged(object sender, EventArgs e)
    {
      DataGrid dataGrid = sender as DataGrid;
      if (dataGrid != null)
      {
        // A current-cell change clears the flag set by a right-click, so the flag lasts only until
        // the next change.
        if (this.SkipRightClick) this.SkipRightClick = false;
      }
    }

    private void MyDataGridProps_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
    {
      string value = null;
      int colIndex = 0;
      int rowIndex = 0;

      // An edit cancelled with Esc stores nothing.
      if (e.EditAction == System.Windows.Controls.DataGridEditAction.Cancel)
      {
        return;
      }

      // If the column header is not a target name, value stays null and nothing is stored.
      colIndex = MyGlobals.TargetNames.IndexOf(e.Column.Header.ToString());
      if (colIndex >= 0)
      {
        // find row index
        DataGridRow row = e.Row;
        if (row != null)
        {
          LabelClass.LabelValueRow item = row.Item as LabelClass.LabelValueRow;
          if (item != null)
          {
            rowIndex = MyGlobals.BuildNames.IndexOf(item.BuildConfigName);
            if (rowIndex >= 0)
            {
              System.Windows.Controls.TextBox textBox = e.EditingElement as System.Windows.Controls.TextBox;
              if (textBox != null)
              {
                string newText;
                // When validation fails, the editor text is replaced with the text the label
                // manager returns, and that replacement is what gets stored.
                if (!MyGlobals.LabelManager.MySubItemValidate(colIndex, rowIndex, textBox.Text,
                                                              out newText))
                {
                  textBox.Text = newText;
                }

                value = textBox.Text;
              }
              else
              {
                System.Windows.Controls.ComboBox cmbBox = e.EditingElement as System.Windows.Controls.ComboBox;
                if (cmbBox != null)
                {
                  // A combo box gives a value only if its selection is a string.
                  value = cmbBox.SelectedValue as string;
                }
              }
            }
          }
        }
      }

      if (value != null)
      {
        LabelClass le = MyGlobals.EditLabel;
        int propsCount = MyGlobals.PropsCollection.Count;
        switch (le.PropsType)
        {
          case LabelClass.LabelPropsTypes.FullProps:
            ForceRowToUpdate(rowIndex, rowIndex);
            break;
          case LabelClass.LabelPropsTypes.SingleProp:
            // -1 has every bit set and is passed for both masks, so no target or build is singled
            // out; every row is then refreshed.
            le.Props.SetAll(LabelValueSetIds.Current, value, -1, -1);
            ForceRowToUpdate(0, propsCount - 1);
            break;
          case LabelClass.LabelPropsTypes.TargetProps:
            // Only bit colIndex is set; for example, column 2 gives 1 << 2 = 4. Distinct masks
            // need a column index below 32.
            le.Props.SetAll(LabelValueSetIds.Current, value, (1 << colIndex), -1);
            ForceRowToUpdate(0, propsCount - 1);
            break;
          case LabelClass.LabelPropsTypes.BuildProps:
            // One bit marks the build row, so only that row changes and only that row is
            // refreshed.
            le.Props.SetAll(LabelValueSetIds.Current, value, -1, (1 << rowIndex));
            ForceRowToUpdate(rowIndex, rowIndex);
            break;
        }
      }
    }

    private void CmFillVertical_Click(object sender, RoutedEventArgs e)
    {
      // -1 means the last right-click was not on a value cell, so the fill does nothing.
      if (RightClickX >= 0)
      {
        int count = MyGlobals.PropsCollection.Count;
        string value = MyGlobals.PropsCollection[RightClickY][RightClickX];

        for (int i = 0; i < count; i++)
        {
          MyGlobals.PropsCollection[i][RightClickX] = value;
          ForceRowToUpdate(i, i);
        }
      }
    }

    private void CmFillHorizontal_Click(object sender, RoutedEventArgs e)
    {
      if (RightClickX >= 0)
      {
        // Width is the number of cells in the clicked row. The value is copied across that row,
        // which is then refreshed once.
        int count = MyGlobals.PropsCollection[RightClickY].Width;
        string value = MyGlobals.PropsCollection[RightClickY][RightClickX];

        for (int i = 0; i < count; i++)
        {
          MyGlobals.PropsCollection[RightClickY][i] = value;
        }

        ForceRowToUpdate(RightClickY, RightClickY);
      }
    }

    private void CmFillAll_Click(object sender, RoutedEventArgs e)
    {
      if (RightClickX >= 0)
      {
        int width = MyGlobals.PropsCollection[RightClickY].Width;
        int count = MyGlobals.PropsCollection.Count;
        string value = MyGlobals.PropsCollection[RightClickY][RightClickX];

        for (int i = 0; i < count; i++)
        {
          for (int j = 0; j < width; j++)
          {
            MyGlobals.PropsCollection[i][j] = value;
          }

          ForceRowToUpdate(i, i);
        }
      }
    }

    private void DataGridProps_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
    {
      // skip resetting the current cell value when the context menu opens
      this.SkipRightClick = true;
      // This is cleared first, so a click outside a value cell leaves the fill commands doing
      // nothing.
      RightClickX = -1;

      DataGrid dataGrid = sender as DataGrid;
      HitTestResult hitResult = VisualTreeHelper.HitTest(dataGrid,
                                                         e.GetPosition(dataGrid));
      if (hitResult != null)
      {
        UIElement element = hitResult.VisualHit as UIElement;
        if (element != null)
        {
          DataGridCell cell = MyUtils.GetVisualParent<DataGridCell>(element);
          if (cell != null)
          {
            int colIndex = MyGlobals.TargetNames.IndexOf(cell.Column.Header as string);
            if (colIndex >= 0)
            {
              DataGridRow row = MyUtils.GetVisualParent<DataGridRow>(cell);
              if (row != null)
              {
                LabelClass.LabelValueRow item = row.Item as LabelClass.LabelValueRow;
                if (item != null)
                {
                  RightClickX = colIndex;
                  // The item's RowY, not the row's position on screen, is stored as the index that
                  // the fill handlers use.
                  RightClickY = item.RowY;
                }
              }
            }
          }
        }
      }
    }

    #endregion

  }
}
