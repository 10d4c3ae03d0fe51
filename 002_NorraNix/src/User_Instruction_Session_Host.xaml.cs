/*
 * Code-behind for a WPF user control; the constructor does nothing but load the markup-declared
 * layout via InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Xml.Serialization;

namespace NorraNix
{
    public partial class User_Instruction_Session_Host : UserControl
    {
        public User_Instruction_Session_Host()
        {
            InitializeComponent();
        }
    }
}
