/*
 * Each command runs one static step of KK_RevitApp when its ribbon button is pressed, and returns
 * Succeeded whenever that step returns, so problems have to be reported inside the steps
 * themselves. Interventi stores the fetched list on KK_RevitApp.Instance. Mappatura first passes
 * the command data to CheckDocs, then opens a modeless window and keeps it in Finestra. The two
 * availability classes enable buttons from KK_RevitApp's Logged and CantiereScelto flags.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Weldeza.Windows;

namespace Weldeza.Commands
{
    // I comandi dei pulsanti che KK_RevitApp.Init aggiunge alla barra di Revit.
    [Transaction(TransactionMode.Manual)]
    public class Info : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            KK_RevitApp.Info(commandData);
            return Result.Succeeded;
        }
    }

    [Transaction(TransactionMode.Manual)]
    public class Login : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            KK_RevitApp.Login();
            return Result.Succeeded;
        }
    }

    [Transaction(TransactionMode.Manual)]
    public class Cantieri : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            KK_RevitApp.Cantieri();
            return Result.Succeeded;
        }
    }

    [Transaction(TransactionMode.Manual)]
    public class Interventi : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            KK_RevitApp.Instance.ListaInterventi = KK_RevitApp.Interventi();
            return Result.Succeeded;
        }
    }

    [Transaction(TransactionMode.Manual)]
    public class Mappatura : IExternalCommand
    {
        // La finestra aperta, che SelezionaEE aggiorna dopo la selezione.
        public static MappaturaWindow Finestra { get; private set; }

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            KK_RevitApp.CheckDocs(commandData);
            // Non modale: il lavoro torna tramite gli eventi esterni di Configurazione.
            Finestra = new MappaturaWindow();
            // Show returns at once, so Execute ends while the window stays open; a second run
            // replaces Finestra with a new window.
            Finestra.Show();
            return Result.Succeeded;
        }
    }

    public class AvailableOnLogged : IExternalCommandAvailability
    {
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            // Revit calls this to enable or grey out any button whose availability class names
            // this type, reading the flag anew on each call.
            return KK_RevitApp.Logged;
        }
    }

    public class AvailableOnChoosenWorksite : IExternalCommandAvailability
    {
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            return KK_RevitApp.CantiereScelto;
        }
    }
}
