using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using EDLClassLib;
using Telerik.Windows.Controls;

namespace NorraNix
{
    public partial class User_Instruction_Message_Write : UserControl
    {
        public User_Instruction_Message_Write()
        {
            // Loads the paired XAML markup: the common part and the Text field.
            InitializeComponent();
        }
    }
}
