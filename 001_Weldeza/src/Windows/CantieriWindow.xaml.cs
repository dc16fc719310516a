/*
 * Shows the fetched worksites in a grid and closes with DialogResult true on OK, leaving the
 * caller to read the selected row.
 */
using System.Collections.Generic;
using System.Windows;
using Weldeza.Classi_http;

namespace Weldeza.Windows
{
    public partial class CantieriWindow : Window
    {
        public CantieriWindow(List<Cantiere> cantieri)
        {
            InitializeComponent();
            CantieriGrid.ItemsSource = cantieri;
        }

        // KK_RevitApp.Cantieri legge la riga scelta
        void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            this.Close();
        }
    }
}
