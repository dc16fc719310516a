/*
 * Writes one text value into a named parameter on each element of a list, as a Revit
 * external-event handler working inside a single transaction. NomeParametro, InfoDaScrivere and
 * Elementi must be set before the event is raised, because Execute reads them directly. Execute
 * passes each element to CompilaParametro, which converts the text to the parameter's storage type
 * and throws on any problem. Failures are collected without stopping the loop, the transaction is
 * committed either way, and a dialog then shows the collected messages or the element count.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
#endregion

namespace Weldeza
{
    public class CompilaEE : IExternalEventHandler
    {
        public string NomeParametro { get; set; }
        public string InfoDaScrivere { get; set; }
        public List<Element> Elementi { get; set; }
        public void Execute(UIApplication app)
        {
            // The transaction uses the document held by KK_RevitApp.Instance, not one taken from
            // the app argument.
            using (Transaction trans = new Transaction(KK_RevitApp.Instance.Document, "Compilazione parametri"))
            {
                int errori = 0;
                string strErrori = String.Empty;
                trans.Start();
                foreach (Element elemento in Elementi)
                {

                    // Each element is handled on its own: an exception only adds its message to
                    // strErrori, and the loop moves on to the next element.
                    try
                    {
                        CompilaParametro(elemento, NomeParametro, InfoDaScrivere);

                    }
                    catch (Exception e)
                    {
                        errori += 1;
                        strErrori += e.Message + "\n";
                    }
                }
                // Commit runs even when some elements failed, so the writes that did succeed are
                // kept.
                trans.Commit();
                TaskDialog dialog = new TaskDialog(KK_RevitApp.Title);
                if (errori > 0)
                {
                    dialog.MainInstruction = "Errori nella compilazione dei parametri:";
                    dialog.MainIcon = TaskDialogIcon.TaskDialogIconWarning;
                    dialog.MainContent = strErrori;
                    dialog.Show();
                }
                else
                {
                    dialog.MainInstruction = "Operazione eseguita correttamente";
                    dialog.MainIcon = TaskDialogIcon.TaskDialogIconInformation;
                    // This branch runs only when no element raised an exception, so the count is
                    // the full size of Elementi.
                    dialog.MainContent = $"Compilazione del parametro eseguita correttamente per {Elementi.Count} elementi selezionati";
                    dialog.Show();
                }
            }
        }

        /// <summary>
        /// Throws on a missing parameter, null text, ElementId storage, a failed Set or unparsable
        /// numeric text; None storage returns without writing anything.
        /// </summary>
        private static void CompilaParametro(Element elemento, string NomeParametro, string infoDaScrivere)
        {
            Parameter parametro = elemento.LookupParameter(NomeParametro);
            if (parametro is null)
            {
                throw new Exception($"Parametro {NomeParametro} non trovato in {elemento.Name} - ID: {elemento.Id}");
            }
            if (infoDaScrivere is null)
            {
                throw new Exception($"Informazione da scrivere vuota per {elemento.Name} - ID: {elemento.Id}");
            }

            switch (parametro.StorageType)
            {
                case StorageType.Integer:
                    // Yes/No parameters are stored as integers. The text is lowercased and trimmed
                    // before it is compared, so " Sì " becomes "sì" and sets 1.
                    if (parametro.Definition.GetDataType() == SpecTypeId.Boolean.YesNo)
                    {
                        string infoTrim = infoDaScrivere.ToLower().Trim();
                        if (infoTrim == "true" || infoTrim == "vero" || infoTrim == "1" || infoTrim == "si" || infoTrim == "sì")
                        {
                            if (!parametro.Set(1))
                            {
                                throw new Exception($"Problema nel compilare con {infoDaScrivere} il parametro {NomeParametro} per {elemento.Name} - ID: {elemento.Id}");
                            }
                        }
                        else if (infoTrim == "false" || infoTrim == "falso" || infoTrim == "0" || infoTrim == "no")
                        {
                            if (!parametro.Set(0))
                            {
                                throw new Exception($"Problema nel compilare con {infoDaScrivere} il parametro {NomeParametro} per {elemento.Name} - ID: {elemento.Id}");
                            }
                        }
                        else
                             parametro.ClearValue();
                    }
                    else
                    {
                        // Text such as "abc" makes Convert.ToInt32 throw, and Execute records that
                        // as an error for this element.
                        int valoreIntero = Convert.ToInt32(infoDaScrivere);
                        if (!parametro.Set(valoreIntero))
                        {
                            throw new Exception($"Problema nel compilare con {infoDaScrivere} il parametro {NomeParametro} per {elemento.Name} - ID: {elemento.Id}");
                            
                        }
                    }
                      
                    
                    break;
                case StorageType.Double:
                    if (!parametro.Set(UnitUtils.ConvertToInternalUnits(Convert.ToDouble(infoDaScrivere), parametro.GetUnitTypeId())))
                        throw new Exception($"Problema nel compilare con {infoDaScrivere} il parametro {NomeParametro} per {elemento.Name} - ID: {elemento.Id}");
                    break;
                case StorageType.String:
                    if (!parametro.Set(infoDaScrivere))
                        throw new Exception($"Problema nel compilare con {infoDaScrivere} il parametro {NomeParametro} per {elemento.Name} - ID: {elemento.Id}");
                    break;

                case StorageType.ElementId:
                    // Parameters that store element ids are refused, and each affected element
                    // adds one error.
                    throw new Exception($"Impossibile compilare con {infoDaScrivere} il parametro {NomeParametro} per {elemento.Name} - ID: {elemento.Id}");
                case StorageType.None:
                default:
                    break;
            }
        }

        public string GetName()
        {
            return "compila elementi external event";
        }
    }
}
