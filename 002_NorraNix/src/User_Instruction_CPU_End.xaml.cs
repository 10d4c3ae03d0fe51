/*
 * Code-behind for a WPF user control that adds no logic beyond loading its markup in the
 * constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace NorraNix
{
    /// <summary>
    /// Interaction logic for User_Instruction_CPU_End.xaml
    /// </summary>
    public partial class User_Instruction_CPU_End : UserControl
    {
        public User_Instruction_CPU_End()
        {
            InitializeComponent();
        }


    }
}
