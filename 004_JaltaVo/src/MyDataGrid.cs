using System.Windows.Controls;

namespace JaltaVo
{
    /// <summary>
    /// The read-only batch times grid: whole rows are selected, several at once.
    /// </summary>
    public class MyDataGrid : System.Windows.Controls.DataGrid
    {
        public MyDataGrid()
        {
            IsReadOnly = true;
            SelectionUnit = DataGridSelectionUnit.FullRow;
            SelectionMode = DataGridSelectionMode.Extended;
        }
    }
}
