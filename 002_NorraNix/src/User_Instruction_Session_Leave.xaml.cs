using System.Windows;
using System.Windows.Controls;

namespace NorraNix
{
    /// <summary>
    /// Interaction logic for User_Instruction_Session_Leave.xaml
    /// </summary>
    public partial class User_Instruction_Session_Leave : UserControl
    {
        public User_Instruction_Session_Leave()
        {
            // InitializeComponent loads the paired XAML markup, the common part and the Game ID
            // field, into this control's content.
            InitializeComponent();
        }
    }
}
