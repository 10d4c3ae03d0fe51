/*
 * Code-behind for a WPF user control with no logic beyond loading its markup layout through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Xml.Serialization;

namespace NorraNix
{
    public partial class User_Instruction_CPU_Debug : UserControl
    {
        public User_Instruction_CPU_Debug()
        {
            InitializeComponent();
        }
    }
}
