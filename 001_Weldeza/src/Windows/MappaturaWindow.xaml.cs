/*
 * The window fills Revit parameters from the chosen intervention's data. It binds to a new
 * Configurazione and, when an intervention is chosen, turns it by reflection into a tree of Ramo
 * nodes. Selections in the tree and the parameter list set two Configurazione flags. Seleziona and
 * Compila pass the work to Configurazione, Compila passing the selected parameter name and the
 * leaf's value as text.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Weldeza.Windows
{
    public partial class MappaturaWindow : Window
    {
        public Configurazione Config { get; private set; }

        public MappaturaWindow()
        {
            InitializeComponent();
            Config = new Configurazione();
            DataContext = Config;
            if (KK_RevitApp.InterventoScelto != null)
            {
                DatiTree.ItemsSource = new List<Ramo> { CreaRamo("Intervento", KK_RevitApp.InterventoScelto) };
            }
        }

        // Un ramo per proprietà, figli per oggetti e liste annidati, il valore sulle foglie
        private static Ramo CreaRamo(string nome, object valore)
        {
            Ramo ramo = new Ramo(nome, valore);
            // Strings and value types are leaves: the Ramo is returned with nothing appended.
            if (valore is string || valore.GetType().IsValueType)
                return ramo;
            if (valore is IEnumerable lista)
            {
                // The index also counts nulls, so a list [a, null, b] gives the children [0] and
                // [2].
                int indice = 0;
                foreach (object elemento in lista)
                {
                    if (elemento != null)
                        ramo.Append(CreaRamo($"[{indice}]", elemento));
                    indice++;
                }
                return ramo;
            }
            // For an Intervento this gives the leaves id and name (name only when not null) and a
            // services branch holding tipo.
            foreach (PropertyInfo proprieta in valore.GetType().GetProperties())
            {
                object figlio = proprieta.GetValue(valore);
                if (figlio != null)
                    ramo.Append(CreaRamo(proprieta.Name, figlio));
            }
            return ramo;
        }

        void Seleziona_Click(object sender, RoutedEventArgs e)
        {
            Config.SelezionaElementi();
        }

        void Dati_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            Config.SceltaQualcheInfo = DatiTree.SelectedItem is Ramo ramo && ramo.Figli is null;
        }

        void Parametri_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Config.SceltoParametro = ParametriBox.SelectedItem != null;
        }

        void Compila_Click(object sender, RoutedEventArgs e)
        {
            Ramo foglia = (Ramo)DatiTree.SelectedItem;
            Config.CompilaElementi((string)ParametriBox.SelectedItem, foglia.Value.ToString());
        }
    }
}
