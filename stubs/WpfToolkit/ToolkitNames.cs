// Stand-in for the 2008 WPF Toolkit's DataGrid names in C#: compiled into the parts that import
// Microsoft.Windows.Controls, these aliases make each name mean WPF's own type, also where
// System.Windows.Controls is imported too.
global using DataGrid = System.Windows.Controls.DataGrid;
global using DataGridTextColumn = System.Windows.Controls.DataGridTextColumn;
global using DataGridComboBoxColumn = System.Windows.Controls.DataGridComboBoxColumn;
global using DataGridColumn = System.Windows.Controls.DataGridColumn;
global using DataGridCell = System.Windows.Controls.DataGridCell;
global using DataGridRow = System.Windows.Controls.DataGridRow;
global using DataGridCellInfo = System.Windows.Controls.DataGridCellInfo;
global using DataGridCellEditEndingEventArgs = System.Windows.Controls.DataGridCellEditEndingEventArgs;
