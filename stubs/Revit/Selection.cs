// Stand-in for Revit's API, namespace Autodesk.Revit.UI.Selection: not Revit; only what the add-in calls.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType { Element }

    public class Selection
    {
        private readonly Document _documento;
        internal Selection(Document documento) { _documento = documento; }

        // Revit lets the user pick in the model; the stand-in has no user, so every element is picked.
        public IList<Reference> PickObjects(ObjectType objectType) =>
            _documento.Elementi.Select(e => new Reference(e)).ToList();
    }
}
