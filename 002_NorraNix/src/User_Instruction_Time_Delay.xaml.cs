/*
 * Code-behind for a WPF user control; its constructor only builds the markup-defined layout by
 * calling InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Xml.Serialization;

namespace NorraNix
{
    public partial class User_Instruction_Time_Delay : UserControl
    {
        public User_Instruction_Time_Delay()
        {
            InitializeComponent();
        }
    }
}
