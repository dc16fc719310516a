/*
 * A WPF user control that exposes a Configurazione through its _configurazione property.
 */
using System.Windows.Controls;

namespace Weldeza.Windows
{
    public class Configurazione_Control : UserControl
    {
        public Configurazione _configurazione { get; set; }
        public Configurazione_Control(Configurazione configurazione)
        {
        }
    }
}
