// Stand-in for the 2008 WPF Toolkit's DataGrid: the XAML types derive from WPF's own DataGrid, so
// WPF raises its own event arguments, which the handlers take.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/wpf/2008/toolkit", "Microsoft.Windows.Controls")]

namespace Microsoft.Windows.Controls
{
    /// <summary>
    /// The toolkit's DataGrid: WPF's DataGrid.
    /// </summary>
    public class DataGrid : System.Windows.Controls.DataGrid
    {
    }

    /// <summary>
    /// The toolkit's text column: WPF's text column.
    /// </summary>
    public class DataGridTextColumn : System.Windows.Controls.DataGridTextColumn
    {
    }
}
