/*
 * Code-behind for a WPF user control; all of its content comes from markup loaded by
 * InitializeComponent in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Xml.Serialization;

namespace NorraNix
{
    public partial class User_Instruction_CPU_ConditionalGoto : UserControl
    {
        public User_Instruction_CPU_ConditionalGoto()
        {
            InitializeComponent();
        }
    }
}
