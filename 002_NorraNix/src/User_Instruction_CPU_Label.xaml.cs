/*
 * Code-behind for a WPF user control; construction only calls InitializeComponent to build the
 * layout declared in markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Xml.Serialization;

namespace NorraNix
{
    public partial class User_Instruction_CPU_Label : UserControl
    {
        public User_Instruction_CPU_Label()
        {
            InitializeComponent();
        }
    }
}
