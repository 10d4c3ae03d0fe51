/*
 * A WPF user control whose code-behind only builds the markup-defined visual tree when an instance
 * is created.
 */
using System.Windows;
using System.Windows.Controls;

namespace NorraNix
{
    /// <summary>
    /// Interaction logic for User_Instruction_CPU_OnTimeoutCall.xaml
    /// </summary>
    public partial class User_Instruction_CPU_OnTimeoutCall : UserControl
    {
        public User_Instruction_CPU_OnTimeoutCall()
        {
            InitializeComponent();
        }
    }
}
