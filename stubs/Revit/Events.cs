// Stand-in for Revit's API, namespace Autodesk.Revit.UI.Events: not Revit. KK__Main.cs imports this
// namespace and uses none of its types; one stands here so that the namespace exists.
namespace Autodesk.Revit.UI.Events
{
    public class ApplicationClosingEventArgs { }
}
