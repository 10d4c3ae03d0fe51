/*
 * Code-behind for a WPF user control; the constructor only loads the control's markup layout
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Xml.Serialization;

namespace NorraNix
{
    public partial class User_Instruction : UserControl
    {
        public User_Instruction()
        {
            InitializeComponent();
        }
    }
}
