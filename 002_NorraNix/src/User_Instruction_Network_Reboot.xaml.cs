using System.Windows.Controls;

namespace NorraNix
{
    /// <summary>
    /// Interaction logic for User_Instruction_Network_Reboot.xaml: the fields of an Instruction_Network_Reboot.
    /// </summary>
    public partial class User_Instruction_Network_Reboot : UserControl
    {
        public User_Instruction_Network_Reboot()
        {
            InitializeComponent();
        }
    }
}
