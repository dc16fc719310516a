// Stand-in for Revit's API, namespace Autodesk.Revit.Exceptions: not Revit; only what the add-in catches.
namespace Autodesk.Revit.Exceptions
{
    // Revit throws it when the user cancels a pick with Esc; the stand-in's pick has no user and never does.
    public class OperationCanceledException : System.Exception { }
}
