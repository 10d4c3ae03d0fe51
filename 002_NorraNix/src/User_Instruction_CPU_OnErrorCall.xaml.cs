using System.Windows;
using System.Windows.Controls;

namespace NorraNix
{
    /// <summary>
    /// Interaction logic for User_Instruction_CPU_OnErrorCall.xaml
    /// </summary>
    public partial class User_Instruction_CPU_OnErrorCall : UserControl
    {
        public User_Instruction_CPU_OnErrorCall()
        {
            // InitializeComponent builds the element tree from the paired XAML; without it the
            // control has no Label field.
            InitializeComponent();
        }
    }
}
