// Stand-in for Revit's API, namespace Autodesk.Revit.UI: not Revit. Revit is the host program that loads
// the add-in and can't be had here; this holds only the types and members that the add-in calls, with
// plain behaviour: a dialog writes to the console and answers with its default button, an external
// event runs its handler at once, and the ribbon is drawn nowhere.
using System;
using System.Windows.Media;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public enum Result { Succeeded }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalCommandAvailability
    {
        bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories);
    }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);
        string GetName();
    }

    public class ExternalEvent
    {
        private readonly IExternalEventHandler _handler;
        private ExternalEvent(IExternalEventHandler handler) { _handler = handler; }
        public static ExternalEvent Create(IExternalEventHandler handler) => new ExternalEvent(handler);

        // Revit runs the handler when it is next idle; the stand-in runs it at once, with no application to hand it.
        public void Raise() => _handler.Execute(null);
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application) { Application = application; }
        public UIApplication Application { get; }
    }

    public class UIApplication
    {
        public UIApplication(UIDocument activeUIDocument) { ActiveUIDocument = activeUIDocument; }
        public UIDocument ActiveUIDocument { get; }
    }

    public class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document;
            Selection = new global::Autodesk.Revit.UI.Selection.Selection(document);
        }
        public Document Document { get; }
        public global::Autodesk.Revit.UI.Selection.Selection Selection { get; }
    }

    public class UIControlledApplication
    {
        public void CreateRibbonTab(string tabName) { }
        public RibbonPanel CreateRibbonPanel(string tabName, string panelName) => new RibbonPanel();
    }

    public class RibbonPanel
    {
        public void AddItem(PushButtonData itemData) { }
    }

    public enum ContextualHelpType { Url }

    public class ContextualHelp
    {
        public ContextualHelp(ContextualHelpType helpType, string helpPath) { }
    }

    public class PushButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) { }
        public ImageSource LargeImage { get; set; }
        public string ToolTip { get; set; }
        public string LongDescription { get; set; }
        public string AvailabilityClassName { get; set; }
        public void SetContextualHelp(ContextualHelp contextualHelp) { }
    }

    public enum TaskDialogIcon { TaskDialogIconInformation, TaskDialogIconWarning, TaskDialogIconError }

    [Flags]
    public enum TaskDialogCommonButtons { Ok = 1, Yes = 2, No = 4 }

    public enum TaskDialogResult { None, Ok, Yes, No }

    public class TaskDialog
    {
        private readonly string _titolo;
        public TaskDialog(string title) { _titolo = title; }
        public string MainInstruction { get; set; }
        public string MainContent { get; set; }
        public TaskDialogIcon MainIcon { get; set; }
        public TaskDialogCommonButtons CommonButtons { get; set; }
        public TaskDialogResult DefaultButton { get; set; }

        public TaskDialogResult Show()
        {
            Console.WriteLine(_titolo);
            Console.WriteLine(MainInstruction);
            Console.WriteLine(MainContent);
            return DefaultButton;
        }
    }
}
