using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace NorraNix
{
    /// <summary>
    /// Interaction logic for User_Instruction_Network_Initialise.xaml
    /// </summary>
    public partial class User_Instruction_Network_Initialise : UserControl
    {
        public User_Instruction_Network_Initialise()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rejects a masked change when any dot-separated part of the new text is above 255.
        /// </summary>
        private void RadMaskedTextBox_ValueChanging(object sender, Telerik.Windows.Controls.RadMaskedTextBoxValueChangingEventArgs e)
        {
            string s = e.NewValue.ToString();

            string[] octets = e.NewMaskedText.Split('.');

            for (int i = 0; i < octets.Length; i++)
            {
                if(octets[i].Contains("_"))
                {
                    // Unfilled mask places are dropped, so a partly typed "26_" is checked as 26
                    // and an empty part as 0.
                    octets[i] = octets[i].Replace("_", "");
                }

                short x = octets[i].Length == 0 ? (short)0 : short.Parse(octets[i]);

                if(x > 255)
                {
                    // One part over 255 is enough, so the remaining parts are not checked.
                    e.Handled = true;
                    return;
                }
            }
        }
    }
}
