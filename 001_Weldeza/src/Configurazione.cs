/*
 * Holds the state behind a Revit element-mapping form and tells bound controls when it changes. It
 * stores the selected elements, parameter names, categories and two choice flags, and exposes
 * CanCompile so a button can be enabled only when all three conditions hold. The constructor wraps
 * two handler objects in Revit ExternalEvents. SelezionaElementi only queues the selection event.
 * CompilaElementi first loads the parameter name, the text and the current element list into the
 * compile handler, then queues it, so Revit runs the write later.
 */
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.ComponentModel;
using Autodesk.Revit.UI;
namespace Weldeza

{
    public class Configurazione: INotifyPropertyChanged
    {
        private List<Element> _elementiSelezionati;

        /// <summary>
        /// The getter creates an empty list on first read, so ConteggioElementi and CanCompile
        /// never see null. Changing the list in place raises no notification; only assigning a new
        /// list does.
        /// </summary>
        public List<Element> ElementiSelezionati
        {
            get 
            {
                if (_elementiSelezionati == null)
                {
                    _elementiSelezionati = new List<Element>();
                }
                return _elementiSelezionati;
            }
            set
            {
                _elementiSelezionati = value;
                // With no argument, CallerMemberName makes this announce "ElementiSelezionati".
                // The next two names are announced because their values are derived from the list.
                PropCambiata();
                PropCambiata("ConteggioElementi");
                PropCambiata("CanCompile");
            }
        }
        public int ConteggioElementi
        {
            get
            {
                return ElementiSelezionati.Count;
            }
        }

        private List<string> _parametri;

        public List<string> Parametri
        {
            get { return _parametri; }
            set 
            { 
                _parametri = value; 
                PropCambiata();
            }
        }

        private List<Category> _categorie;
        public List<Category> Categorie
        {
            get { return _categorie; }
            set
            {
                _categorie = value;
                PropCambiata();
            }
        }
        public string Name { get; set; }
        public ExternalEvent EventoSelezione { get; private set; }
        public ExternalEvent CompilaExtEvent { get; private set; }

        public bool SelezionatoQualcosa
        {
            get { return ConteggioElementi > 0; }
        }

        private bool _sceltaInfo = false;
        public bool SceltaQualcheInfo
        {
            get { return _sceltaInfo; }
            set
            {
                _sceltaInfo = value;
                // Announcing CanCompile lets a button bound to it re-evaluate as soon as this flag
                // changes.
                PropCambiata("CanCompile");
            }
        }

        private bool _sceltoParam;
        public bool SceltoParametro 
        {
            get { return _sceltoParam; }
            set
            {
                _sceltoParam = value;
                PropCambiata("CanCompile");
            }
        }
        public bool CanCompile
        {
            // Example: two elements selected, a parameter chosen and info chosen gives true. With
            // zero elements it is false whatever the flags are.
            get { return SceltoParametro && SceltaQualcheInfo && SelezionatoQualcosa; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private SelezionaEE _selezioneHandler;
        private CompilaEE _compilaHandler;
        /// <summary>
        /// Each instance gets its own pair of handlers and events, so queued work goes to this
        /// instance's handlers.
        /// </summary>
        public Configurazione()
        {
            _selezioneHandler = new SelezionaEE();
            EventoSelezione = ExternalEvent.Create(_selezioneHandler);
            _compilaHandler = new CompilaEE();
            CompilaExtEvent = ExternalEvent.Create(_compilaHandler);
        }

        /// <summary>
        /// With no subscribers the null-conditional call does nothing.
        /// </summary>
        private void PropCambiata([CallerMemberName] string nomeprop = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nomeprop));
        }

        internal void SelezionaElementi()
        {
            EventoSelezione.Raise();
        }

        internal void CompilaElementi(string nome,string info)
        {
            // Raise only queues the event, so these values must be set first; the handler reads
            // them when Revit later runs it.
            _compilaHandler.NomeParametro = nome;
            _compilaHandler.InfoDaScrivere = info;
            _compilaHandler.Elementi = ElementiSelezionati;
            CompilaExtEvent.Raise();
        }
    }
}
