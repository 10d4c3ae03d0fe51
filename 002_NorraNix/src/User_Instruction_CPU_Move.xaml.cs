/*
 * Code-behind for a WPF user control whose only behaviour is loading its markup layout with
 * InitializeComponent on construction.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Xml.Serialization;

namespace NorraNix
{
    public partial class User_Instruction_CPU_Move : UserControl
    {
        public User_Instruction_CPU_Move()
        {
            InitializeComponent();
        }
    }
}
