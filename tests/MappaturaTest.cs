/*
 * Tests that CompilaElementi writes one text value into a named parameter of every selected
 * element, converting it by storage type, and reports the outcome as console text. The constructor
 * registers the pack scheme and builds two elements in one document. It then calls CheckDocs on
 * that document and creates the Configurazione. Each test drives CompilaElementi through Compila,
 * which captures the dialog output. Parallel runs are disabled because Console.SetOut redirects
 * output for the whole process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Weldeza;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Weldeza.Tests
{
    // The mapping job's write step: Mappatura's CheckDocs, MappaturaWindow's Configurazione, then CompilaElementi,
    // which reaches CompilaEE through the external event.
    public class MappaturaTest
    {
        private readonly Document _documento = new Document();
        private readonly Element _porta;
        private readonly Element _muro;
        private readonly Configurazione _config;

        public MappaturaTest()
        {
            // In Revit, WPF has registered the pack scheme before the add-in loads; KK_RevitApp's static field needs it.
            if (!UriParser.IsKnownScheme("pack"))
                UriParser.Register(new GenericUriParser(GenericUriParserOptions.GenericAuthority), "pack", -1);
            // Porta holds one parameter per case under test: a yes/no integer, a plain integer, a
            // length double in millimetres, a string and an ElementId. Muro holds only Note, so
            // writes to any other name fail on it.
            _porta = new Element(_documento, "Porta", null,
                Parametro("Certificata", StorageType.Integer, SpecTypeId.Boolean.YesNo),
                Parametro("Classe", StorageType.Integer),
                new Parameter(new Definition("Spessore", new ForgeTypeId("autodesk.spec.aec:length")), StorageType.Double, false, new ForgeTypeId("autodesk.unit.unit:millimeters")),
                Parametro("Note", StorageType.String), Parametro("Tipo", StorageType.ElementId));
            _muro = new Element(_documento, "Muro", null, Parametro("Note", StorageType.String));
            // Makes _documento the document KK_RevitApp.Instance points to;
            // LavoraSulDocumentoAttivo checks that a later call switches it.
            KK_RevitApp.CheckDocs(new ExternalCommandData(new UIApplication(new UIDocument(_documento))));
            _config = new Configurazione();
        }

        /// <summary>
        /// Only Certificata and Spessore need a specific data type, so the rest get a generic spec.
        /// </summary>
        private static Parameter Parametro(string nome, StorageType tipo, ForgeTypeId dati = null) =>
            new Parameter(new Definition(nome, dati ?? new ForgeTypeId("autodesk.spec:altro")), tipo);

        /// <summary>
        /// Replaces the selection with the given elements and returns everything CompilaElementi
        /// printed.
        /// </summary>
        private string Compila(string parametro, string info, params Element[] elementi)
        {
            _config.ElementiSelezionati = new List<Element>(elementi);
            TextWriter console = Console.Out;
            StringWriter dialogo = new StringWriter();
            Console.SetOut(dialogo);
            try
            {
                _config.CompilaElementi(parametro, info);
            }
            finally
            {
                // Restoring Console.Out in finally keeps later tests from writing into this
                // StringWriter if CompilaElementi throws.
                Console.SetOut(console);
            }
            return dialogo.ToString();
        }

        [Fact]
        public void CompilaIValoriPerTipoDiParametro()
        {
            // The test expects "vero", " False " (trimmed and case-insensitive), "1" and "No" to
            // be accepted, and "forse" to leave the parameter with no value.
            Parameter certificata = _porta.LookupParameter("Certificata");
            Compila("Certificata", "vero", _porta);
            Assert.Equal(1, certificata.AsInteger());
            Compila("Certificata", " False ", _porta);
            Assert.Equal(0, certificata.AsInteger());
            Compila("Certificata", "forse", _porta);
            Assert.False(certificata.HasValue);
            Compila("Certificata", "1", _porta);
            Assert.Equal(1, certificata.AsInteger());
            Compila("Certificata", "No", _porta);
            Assert.True(certificata.HasValue);
            Assert.Equal(0, certificata.AsInteger());

            Compila("Classe", "3", _porta);
            Assert.Equal(3, _porta.LookupParameter("Classe").AsInteger());
            // 3048 mm, in the feet that Revit keeps lengths in
            Compila("Spessore", "3048", _porta);
            // 3048 / 304.8 = 10 feet, compared to 9 decimal places.
            Assert.Equal(10.0, _porta.LookupParameter("Spessore").AsDouble(), 9);

            // The summary counts both elements, so it reads "per 2 elementi".
            string dialogo = Compila("Note", "da verificare", _porta, _muro);
            Assert.Equal("da verificare", _porta.LookupParameter("Note").AsString());
            Assert.Equal("da verificare", _muro.LookupParameter("Note").AsString());
            Assert.Contains("Operazione eseguita correttamente", dialogo);
            Assert.Contains("Compilazione del parametro eseguita correttamente per 2 elementi selezionati", dialogo);
        }

        [Fact]
        public void LavoraSulDocumentoAttivo()
        {
            Document altro = new Document();
            KK_RevitApp.CheckDocs(new ExternalCommandData(new UIApplication(new UIDocument(altro))));
            // Instance.Document follows the most recent CheckDocs call.
            Assert.Same(altro, KK_RevitApp.Instance.Document);
        }

        [Fact]
        public void RaccoglieGliErroriPerElemento()
        {
            // The missing parameter on Muro is reported with its Id, yet Porta still receives 5,
            // so one failing element does not stop the rest.
            string dialogo = Compila("Classe", "5", _porta, _muro);
            Assert.Contains("Errori nella compilazione dei parametri:", dialogo);
            Assert.Contains("Parametro Classe non trovato in Muro - ID: " + _muro.Id, dialogo);
            Assert.Equal(5, _porta.LookupParameter("Classe").AsInteger());

            // Text is not converted to an ElementId; the failure quotes the value and the
            // parameter.
            dialogo = Compila("Tipo", "12", _porta);
            Assert.Contains("Impossibile compilare con 12 il parametro Tipo per Porta - ID: " + _porta.Id, dialogo);

            // A null value is reported once per element, and no success message appears at all.
            dialogo = Compila("Note", null, _porta, _muro);
            Assert.Contains("Informazione da scrivere vuota per Porta - ID: " + _porta.Id, dialogo);
            Assert.Contains("Informazione da scrivere vuota per Muro - ID: " + _muro.Id, dialogo);
            Assert.DoesNotContain("eseguita correttamente", dialogo);
        }
    }
}
