using System.Windows;

namespace RalvoRia
{
    /// <summary>
    /// The program: opens MainWindow.
    /// </summary>
    public partial class App : Application
    {
    }
}
