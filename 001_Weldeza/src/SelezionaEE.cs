/*
 * Lets the user pick elements in the Revit view and loads the result into the mapping window's
 * configuration: the picked elements, their categories and the writable parameter names that all
 * of them share. It reaches the window through Commands.Mappatura.Finestra, so that window must
 * exist before the event is raised. While picking, the selection label prompts the user;
 * cancelling puts back the earlier label and leaves the configuration unchanged. After picking, a
 * message box shows how many elements fall into each category.
 */
#region Namespaces
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Weldeza.Windows;
#endregion

namespace Weldeza
{
    public class SelezionaEE : IExternalEventHandler
    {
        public void Execute(UIApplication app)
        {
            MappaturaWindow finestra = Commands.Mappatura.Finestra;
            object testoPrecedente = finestra.TestoSelezione.Content;
            finestra.TestoSelezione.Content = "Premere Termina in alto a sinistra.";
            Configurazione config = finestra.Config;
            IList<Reference> selezionati;
            try
            {
                // PickObjects blocks until the user finishes the selection; pressing Esc raises
                // OperationCanceledException, which is handled below.
                selezionati = KK_RevitApp.Instance.UIDocument.Selection.PickObjects(Autodesk.Revit.UI.Selection.ObjectType.Element);
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                // Esc: resta la selezione precedente
                finestra.TestoSelezione.Content = testoPrecedente;
                return;
            }
            List<Element> elements = new List<Element>();
            foreach (var elemento in selezionati)
            {
                elements.Add(KK_RevitApp.Instance.Document.GetElement(elemento));
            }
            config.ElementiSelezionati = elements;

            string infoSelezionati = "Oggetti selezionati:\n";
            // Groups elements by their category label, so three walls and one door give two lines
            // with the counts 3 and 1.
            var gruppi = elements.GroupBy(el => LabelUtils.GetLabelFor(el.Category.BuiltInCategory));
            foreach (var gruppo in gruppi)
            {
                infoSelezionati += $"{gruppo.Key}: {gruppo.Count()}\n";
            }
            System.Windows.MessageBox.Show(infoSelezionati);

            finestra.TestoSelezione.Content = "Selezionati:";
            Document doc = KK_RevitApp.Instance.Document;
            // Identificativi delle categorie degli elementi selezionati
            HashSet<ElementId> categorie = elements.Select(e => e.Category.Id).ToHashSet();
            // Selezionate le categorie convertite in tipo Category 
            config.Categorie = categorie.Select(i => Category.GetCategory(doc, i)).ToList();
            // Trovati i parametri in comune tra gli elementi selezionati
            HashSet<string> parametriInComune = new HashSet<string>();
            foreach (Element elemento in elements)
            {
                HashSet<string> nomiParametri = new HashSet<string>();

                ParameterMapIterator miParam = elemento.ParametersMap.ForwardIterator();
                miParam.Reset();

                while (miParam.MoveNext())
                {
                    string nomeParametro = miParam.Key;
                    Parameter parametro = miParam.Current as Parameter;

                    // Only editable parameters with Integer, Double or String storage are kept,
                    // which are the storage types CompilaEE can write.
                    if (nomeParametro is null || parametro.IsReadOnly || (parametro.StorageType != StorageType.Integer && parametro.StorageType != StorageType.Double && parametro.StorageType != StorageType.String))
                        continue;

                    nomiParametri.Add(nomeParametro);
                }

                // The first element seeds the set and each later element intersects with it, so
                // only names found on every element remain; for example, {A,B,C} followed by
                // {B,C,D} leaves {B,C}.
                if (elemento != elements[0])
                {
                    // restituisce i valori comuni
                    parametriInComune.IntersectWith(nomiParametri);
                }
                else
                {
                    parametriInComune = nomiParametri;
                }
            }
            config.Parametri = parametriInComune.ToList();
        }

        public string GetName()
        {
            return "seleziona elementi external event";
        }
    }
}
