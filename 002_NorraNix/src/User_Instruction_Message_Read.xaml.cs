using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using EDLClassLib;
using Telerik.Windows.Controls;

namespace NorraNix
{
    public partial class User_Instruction_Message_Read : UserControl
    {
        public User_Instruction_Message_Read()
        {
            // Loads the paired XAML markup, which declares the instruction's common part alone.
            InitializeComponent();
        }
    }
}
