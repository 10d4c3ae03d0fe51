using System.Windows;
using System.Windows.Controls;

namespace NorraNix
{
    /// <summary>
    /// Interaction logic for User_Instruction_Network_Shutdown.xaml
    /// </summary>
    public partial class User_Instruction_Network_Shutdown : UserControl
    {
        public User_Instruction_Network_Shutdown()
        {
            // InitializeComponent loads the paired XAML, here the instruction's common part alone;
            // skipping it leaves no content.
            InitializeComponent();
        }
    }
}
