/*
 * Code-behind for a WPF user control whose constructor just builds its markup-defined layout via
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Xml.Serialization;

namespace NorraNix
{
    public partial class User_Instruction_CPU_Add : UserControl
    {
        public User_Instruction_CPU_Add()
        {
            InitializeComponent();
        }
    }
}
