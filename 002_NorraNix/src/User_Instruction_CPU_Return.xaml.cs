using System.Windows.Controls;

namespace NorraNix
{
    /// <summary>
    /// Interaction logic for User_Instruction_CPU_Return.xaml: the fields of an Instruction_CPU_Return.
    /// </summary>
    public partial class User_Instruction_CPU_Return : UserControl
    {
        public User_Instruction_CPU_Return()
        {
            InitializeComponent();
        }
    }
}
