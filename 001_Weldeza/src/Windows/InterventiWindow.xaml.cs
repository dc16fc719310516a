/*
 * Lists the interventions in a grid; OK stores the selected one in KK_RevitApp.InterventoScelto,
 * then closes with DialogResult true.
 */
using System.Collections.Generic;
using System.Windows;
using Weldeza.Classi_http;

namespace Weldeza.Windows
{
    public partial class InterventiWindow : Window
    {
        public InterventiWindow(List<Intervento> interventi)
        {
            InitializeComponent();
            InterventiGrid.ItemsSource = interventi;
        }

        // L'intervento scelto è quello che Mappatura mostra
        void OK_Click(object sender, RoutedEventArgs e)
        {
            // With no row selected, null is stored.
            KK_RevitApp.InterventoScelto = (Intervento)InterventiGrid.SelectedItem;
            DialogResult = true;
            this.Close();
        }
    }
}
