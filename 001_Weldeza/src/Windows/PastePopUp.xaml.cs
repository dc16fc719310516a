/*
 * OK closes the dialog with DialogResult true, so a caller using ShowDialog can tell OK from other
 * ways of closing it.
 */
using System.Windows;

namespace Weldeza.Windows
{
    public partial class PastePopUp : Window
    {
        public PastePopUp()
        {
            InitializeComponent();
        }

        // KK_RevitApp.LoginSSO legge TokenBox
        void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            this.Close();
        }
    }
}
