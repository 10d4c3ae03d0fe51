/*
 * Code-behind for a WPF user control with no code of its own beyond calling InitializeComponent to
 * load its markup layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Xml.Serialization;

namespace NorraNix
{
    public partial class User_Instruction_Session_SearchAndJoin : UserControl
    {
        public User_Instruction_Session_SearchAndJoin()
        {
            InitializeComponent();
        }
    }
}
