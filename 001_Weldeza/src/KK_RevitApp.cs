/*
 * Keeps the add-in's session in one lazily created instance and forwards static properties to its
 * fields: credentials, token, login flag, chosen worksite and a shared HttpClient. Init builds the
 * Revit ribbon tab with five buttons. Login shows a dialog, then runs either a form login or a
 * browser-based login whose token the user pastes back, and persists the token through Settings.
 * Cantieri lists worksites using that bearer token and stores the pick, and Interventi queries by
 * that worksite's id. The button availability classes expect this order: login, then worksite,
 * then interventions. Every HTTP call blocks the calling thread with GetAwaiter().GetResult().
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Weldeza.Classi_http;
using Weldeza.Windows;

namespace Weldeza
{
    public class KK_RevitApp
    {
        private string _username;
        private string _password;
        private string _token;
        private bool _logged;
        private bool _cantiereScelto;
        private Cantiere _cantiere;
        private HttpClient _client;

        public List<Intervento> ListaInterventi;
        /// <summary>
        /// Static and not backed by the instance, so Init does not clear it.
        /// </summary>
        public static Intervento InterventoScelto { get; set; }

        /// <summary>
        /// Needs a chosen Cantiere, because its id is read while building the endpoint, before the
        /// try block.
        /// </summary>
        public static List<Intervento> Interventi()
        {
            string endpoint = Instance.BaseUrl + "it/api/service_surveys/by_worksite/" + Cantiere.id.ToString() + "?join=services";
            // The header goes on the shared client's defaults, so it also applies to every later
            // request made through Client.
            Client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", Token);
            try
            {
                HttpResponseMessage interventi_response = Client.GetAsync(endpoint).GetAwaiter().GetResult();
                if (interventi_response.IsSuccessStatusCode)
                {
                    var interventi_body = interventi_response.Content?.ReadAsStringAsync().GetAwaiter().GetResult();
                    var interventiList = JsonSerializer.Deserialize<List<Intervento>>(interventi_body);

                    // A non-empty reply is filtered to entries whose services.tipo is 1 and shown
                    // modally. Example: three entries with tipo 1, 2 and 1 show and return two.
                    // The result can still be empty if none has tipo 1.
                    if (interventiList.Count != 0)
                    {
                        var listaFiltrata = interventiList.Where(i => i.services.tipo == 1).ToList();
                        InterventiWindow interventi_window = new InterventiWindow(listaFiltrata);
                        interventi_window.ShowDialog();
                        return listaFiltrata;
                    }
                    else
                    {
                        // With no entries, the user may open the worksite page in a browser. The
                        // method returns null whichever button is pressed.
                        TaskDialog taskDialog = new TaskDialog(Title);
                        taskDialog.MainInstruction = "Nessun intervento per questo cantiere";
                        taskDialog.MainContent = "Desideri crearne uno su Genius Lab?";
                        taskDialog.MainIcon = TaskDialogIcon.TaskDialogIconInformation;
                        taskDialog.CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No;
                        TaskDialogResult tResult = taskDialog.Show();
                        if (tResult == TaskDialogResult.Yes)
                        {
                            Process.Start("https://platform.example/it/worksites/" + Cantiere.id.ToString());
                        }
                        return null;
                    }
                }
                else
                {
                    // For a non-success status, the message shows the status code and the raw
                    // response body.
                    string errore = "Problema nella comunicazione con il server Geniuslab.\nRiprovare più tardi\n\n" + string.Format("codice {0}\n", interventi_response.StatusCode) + string.Format("{0}", interventi_response.Content?.ReadAsStringAsync().GetAwaiter().GetResult());
                    MessageBox.Show(errore);
                    return null;
                }

            }
            catch (Exception ex)
            {
                // Any exception ends here, including failures in deserialization or in the window,
                // and the method falls through to return null.
                MessageBox.Show("Problema nella comunicazione con il server Geniuslab.\nRiprovare più tardi\n\n" + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Also stores the UIApplication on the instance. The version comes from the executing
        /// assembly's name; Ok opens the contact page.
        /// </summary>
        public static void Info(ExternalCommandData commandData)
        {
            Instance.Application = commandData.Application;
            var doc = commandData.Application.ActiveUIDocument.Document;
            Version versione = Assembly.GetExecutingAssembly().GetName().Version;
            TaskDialog info = new TaskDialog(Title);
            info.MainIcon = TaskDialogIcon.TaskDialogIconInformation;
            info.MainInstruction = "Weldeza Geniuslab Addin";
            info.MainContent = string.Format("Versione: {0}\n", versione) + "Contattare il supporto tecnico?";
            info.CommonButtons = TaskDialogCommonButtons.Ok | TaskDialogCommonButtons.No;
            info.DefaultButton = TaskDialogResult.No;
            TaskDialogResult res = info.Show();
            if (res == TaskDialogResult.Ok)
            {
                Process.Start("https://www.company.example/contatti/");
            }
        }

        /// <summary>
        /// Returns true for any success status, even when the list is empty or the dialog is closed
        /// without a choice. It returns false only for a non-success status. There is no try block,
        /// so network exceptions reach the caller.
        /// </summary>
        public static bool Cantieri()
        {
            string endpoint = Instance.BaseUrl + "it/api/worksites/all_lighter?flg_test=false";
            Client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", Token);

            HttpResponseMessage cantieri_response = Client.GetAsync(endpoint).GetAwaiter().GetResult();
            if (cantieri_response.IsSuccessStatusCode)
            {
                var cantieri_body = cantieri_response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                var Cantieri = JsonSerializer.Deserialize<List<Cantiere>>(cantieri_body);
                if (Cantieri.Count != 0)
                {

                    CantieriWindow cantieriW = new CantieriWindow(Cantieri);
                    bool? success = cantieriW.ShowDialog();
                    if (success == true)
                    {
                        // Only reached when the dialog returned true. Assigning through the
                        // Cantiere setter also sets CantiereScelto.
                        Cantiere = (Cantiere)cantieriW.CantieriGrid.SelectedItem;
                        TaskDialog info = new TaskDialog(Title);
                        info.MainInstruction = "Associazione cantiere eseguita correttamente";
                        info.MainIcon = TaskDialogIcon.TaskDialogIconInformation;
                        info.Show();
                    }
                }
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// A closed dialog, or a login type that is neither Normale nor SSO, counts as cancelled
        /// and returns false.
        /// </summary>
        public static bool Login()
        {
            bool answer;
            LoginWindow loginWindow = new LoginWindow();
            bool? success = loginWindow.ShowDialog();
            if (success != true)
            {
                MessageBox.Show("Login annullata dall'utente.\nPremere su OK o SSO.");
                answer= false;
            }
            else
            {
                if (loginWindow.Login == TipoLogin.Normale)
                {
                    answer = Instance.LoginNormale(loginWindow);
                }
                else if(loginWindow.Login == TipoLogin.SSO) 
                {
                    answer = Instance.LoginSSO(loginWindow);
                }
                else
                {
                    MessageBox.Show("Login annullata dall'utente.\nPremere su OK o SSO.");
                    answer = false;
                }
            }
            return answer;
        }

        /// <summary>
        /// Blank or whitespace-only fields stop here without any request.
        /// </summary>
        private bool LoginNormale(LoginWindow window)
        {
            bool resultLogin;

            if (string.IsNullOrWhiteSpace(window.UsernameBox.Text) || string.IsNullOrWhiteSpace(window.PasswordBox.Password))
            {
                MessageBox.Show("mail o password non compilata.");
                return false;
            }
            else
            {
                Username = window.UsernameBox.Text;
                Password = window.PasswordBox.Password;
                // With "remember" checked, the username and password go to Settings and are saved
                // right away, before the request, so they stay stored even if the login then
                // fails.
                if (window.ricordaCheckbox.IsChecked == true)
                {
                    Properties.Settings.Default.User = Username;
                    Properties.Settings.Default.Password = Password;
                    Save();
                }

                // The encoded_data query value is sent as a fixed string.
                var endpoint = Instance.BaseUrl + "api/auth/login?encoded_data=eyJoYXNfcmV2aXRfcGx1Z2luIjp0cnVlfQ==";
                // The three fields go as multipart form parts named username, password and
                // client_id.
                var form = new MultipartFormDataContent
                {
                    {new StringContent(Username),"username"},
                    {new StringContent(Password),"password"},
                    {new StringContent("it"),"client_id"}
                };
                try
                {
                    HttpResponseMessage response = Client.PostAsync(endpoint, form).GetAwaiter().GetResult();
                    // Only status 200 counts as success; any other 2xx code reaches the generic
                    // failure branch below.
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        string responseBody = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                        var result = JsonSerializer.Deserialize<LoginResponse>(responseBody);
                        Token = result.access_token;
                        // The token is kept in memory and in Settings, and the Save call below
                        // writes it out.
                        Properties.Settings.Default.Token = Token;
                        Logged = true;
                        TaskDialog loginok = new TaskDialog(Title);
                        loginok.MainInstruction = "Accesso eseguito correttamente";
                        loginok.MainIcon = TaskDialogIcon.TaskDialogIconInformation;
                        loginok.Show();
                        Save();
                        resultLogin = true;
                    }
                    else if (response.StatusCode == System.Net.HttpStatusCode.BadRequest || response.StatusCode == System.Net.HttpStatusCode.Unauthorized || response.StatusCode == System.Net.HttpStatusCode.Forbidden)
                    {
                        System.Windows.MessageBox.Show("Geniuslab ha rifiutato la richiesta,probabilmente Utente o Password non sono corretti.");
                        resultLogin = false;
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("Login fallito.\n \nErrore riscontrato: " + response.ReasonPhrase);
                        resultLogin = false;
                    }
                }
                catch (HttpRequestException httpEx)
                {
                    System.Windows.MessageBox.Show("Problema nella richiesta al server \nDettagli:\n" + httpEx.Message);
                    resultLogin = false;
                }

            }
           return resultLogin;
        }

        /// <summary>
        /// Uses a new HttpClient and a fixed absolute URL rather than the shared client and
        /// BaseUrl. The server returns the OAuth parameters, and the authorize URL is built from
        /// them by string concatenation. The user signs in in the browser, then pastes the token
        /// into the popup.
        /// </summary>
        private bool LoginSSO(LoginWindow window) 
        {
            string endpoint = "https://platform.example/api/oauth2/login?alt=true";
            var client = new HttpClient();
            var response = client.GetAsync(endpoint).GetAwaiter().GetResult();
            if (!response.IsSuccessStatusCode) 
            {
                MessageBox.Show("Richiesta non accettata dal server." + "\n" + string.Format("Codice errore {0}\n", response.StatusCode) + response.ReasonPhrase);
                return false;
            }
            else 
            {
                var dati = JsonSerializer.Deserialize<RispostaSSO>(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());
                Process.Start(dati.oauth_authority + "authorize?client_id=" + dati.client_id + "&scope=" + dati.scope + "&response_type=" + dati.response_type + "&redirect_uri=" + dati.redirect_uri + "&prompt=select_account");
                PastePopUp popUp = new PastePopUp();
                bool? success = popUp.ShowDialog();
                if (success == true)
                {
                    // The pasted text is stored as the token exactly as typed.
                    Token = popUp.TokenBox.Text;
                    Properties.Settings.Default.Token = Token;
                    Logged = true;
                    TaskDialog loginok = new TaskDialog(Title);
                    loginok.MainInstruction = "Accesso eseguito correttamente";
                    loginok.MainIcon = TaskDialogIcon.TaskDialogIconInformation;
                    loginok.Show();
                    Save();
                }
                else 
                {
                    MessageBox.Show("login annullato dall'utente");
                }
            return success == true;
            }

        }

        public string BaseUrl { get; private set; }
        public Assembly Assembly { get; private set; }
        public string AssemblyPath { get; private set; }
        public string Version { get; private set; }
        /// <summary>
        /// These static properties forward to the instance's fields, so reading any of them creates
        /// the instance if none exists.
        /// </summary>
        public static bool Logged { 
            get => Instance._logged; 
            set => Instance._logged = value; 
        }
        public static bool CantiereScelto { 
            get => Instance._cantiereScelto;  
            private set => Instance._cantiereScelto = value; 
        }
        private static string Username { 
            get => Instance._username;  
            set => Instance._username = value; }
        private static string Password { 
            get => Instance._password; 
            set => Instance._password = value; 
        }
        internal static string Token { 
            get => Instance._token; 
            set => Instance._token = value; 
        }
        /// <summary>
        /// Any assignment, including null, sets CantiereScelto to true.
        /// </summary>
        public static Cantiere Cantiere 
        { 
            get => Instance._cantiere; 
            set 
            { 
                Instance._cantiere = value; 
                CantiereScelto = true; 
            } 
        }
        public static HttpClient Client { get => Instance._client; private set => Instance._client = value; }
        /// <summary>
        /// Created on first access. Init replaces it with a new object, which discards any previous
        /// session state.
        /// </summary>
        public static KK_RevitApp Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new KK_RevitApp();
                }
                return _instance;
            }
            private set
            {
                _instance = value;
            }
        }
        public static readonly string Title = "Genius Lab";
        public Document Document;
        public UIDocument UIDocument { get; set; }
        private UIApplication Application;
        private UIControlledApplication _rvtApp;
        private static Uri _iconaStandard = new Uri("pack://application:,,,/Weldeza;component/Resources/kera32x32.png");
        private static KK_RevitApp _instance = null;
        /// <summary>
        /// Private, so instances come only from Instance or Init. Version is read once here and
        /// later passed to the updater.
        /// </summary>
        private KK_RevitApp()
        {
            BaseUrl = "https://platform.example/";
            Assembly = Assembly.GetExecutingAssembly();
            AssemblyPath = Assembly.GetExecutingAssembly().Location;
            Version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            _client = new HttpClient();
        }

        /// <summary>
        /// Called with Revit's UIControlledApplication. Each button names a command class that
        /// Revit loads from AssemblyPath when the button is pressed. Any exception while building
        /// the ribbon is shown in a dialog instead of propagating. Buttons added before the failure
        /// stay on the panel.
        /// </summary>
        internal static void Init(UIControlledApplication rvtApp)
        {
            _instance = new KK_RevitApp();
            try
            {
                _instance._rvtApp = rvtApp;
                rvtApp.CreateRibbonTab(Title);
                RibbonPanel ribbonPanelGeniuslab = rvtApp.CreateRibbonPanel(Title, "Geniuslab");
                ContextualHelp contextualHelp = new ContextualHelp(ContextualHelpType.Url, "https://www.company.example/contatti/");

                var Modulo_info = new PushButtonData("_info", "Info", Instance.AssemblyPath, "Weldeza.Commands.Info")
                {
                    LargeImage = new BitmapImage(new Uri("pack://application:,,,/Weldeza;component/Resources/Info.png")),
                    ToolTip = "Maggiori informazioni su prodotti e servizi Weldeza",
                    LongDescription = "Visualizza la versione del plug-in di Weldeza per Revit e richiedi informazioni al Technical Customer Service relativamente a prodotti e servizi Weldeza",
                };
                Modulo_info.SetContextualHelp(contextualHelp);

                var Modulo_login = new PushButtonData("_login", "Login", Instance.AssemblyPath, "Weldeza.Commands.Login")
                {
                    LargeImage = new BitmapImage(new Uri("pack://application:,,,/Weldeza;component/Resources/Login.png")),
                    ToolTip = "Associa utente a Genius Lab",
                    LongDescription = "Registrazione nuovo utente o associazione dei dati utente presenti nella piattaforma Genius Lab https://platform.example/it ",
                };
                Modulo_login.SetContextualHelp(contextualHelp);

                var Modulo_cantieri = new PushButtonData("_cantieri", "Cantieri", Instance.AssemblyPath, "Weldeza.Commands.Cantieri")
                {
                    LargeImage = new BitmapImage(new Uri("pack://application:,,,/Weldeza;component/Resources/Cantieri.png")),
                    ToolTip = "Associa a cantiere Genius Lab",
                    LongDescription = "Associa il progetto Revit a un cantiere della piattaforma Genius Lab per l’associazione dei dati",
                    AvailabilityClassName = "Weldeza.Commands.AvailableOnLogged"
                };
                Modulo_cantieri.SetContextualHelp(contextualHelp);

                var Modulo_interventi = new PushButtonData("_interventi", "Interventi", Instance.AssemblyPath, "Weldeza.Commands.Interventi")
                {
                    LargeImage = new BitmapImage(new Uri("pack://application:,,,/Weldeza;component/Resources/Interventi.png")),
                    AvailabilityClassName = "Weldeza.Commands.AvailableOnChoosenWorksite",
                    ToolTip = "Raccogli i dati di un intervento configurato e progettato sulla piattaforma Genius Lab",
                    LongDescription = "Definisci quale intervento che hai progettato e/o configurato sulla piattaforma Genius Lab contiene i dati che ti servono per la modellazione informativa per scaricarli e inserirli nel modello"
                };
                Modulo_interventi.SetContextualHelp(contextualHelp);

                var Modulo_mappatura = new PushButtonData("_mappatura", "Mappatura", Instance.AssemblyPath, "Weldeza.Commands.Mappatura")
                {
                    LargeImage = new BitmapImage(new Uri("pack://application:,,,/Weldeza;component/Resources/Mappatura.png")),
                    AvailabilityClassName = "Weldeza.Commands.AvailableOnChoosenWorksite",
                    ToolTip = "Associa i dati di progetto agli elementi del modello ",
                    LongDescription = "Seleziona quali sono gli elementi del modello Revit che sono interessati dall’intervento selezionato. Scegli quali dati ti interessano e a quali parametri del tuo modello devono essere associati"
                };
                Modulo_mappatura.SetContextualHelp(contextualHelp);


                // The order of AddItem calls sets the left-to-right order of the buttons on the
                // panel.
                ribbonPanelGeniuslab.AddItem(Modulo_info);
                ribbonPanelGeniuslab.AddItem(Modulo_login);
                ribbonPanelGeniuslab.AddItem(Modulo_cantieri);
                ribbonPanelGeniuslab.AddItem(Modulo_interventi);
                ribbonPanelGeniuslab.AddItem(Modulo_mappatura);
            }

            catch (Exception ex)
            {
                TaskDialog errore = new TaskDialog(Title);
                errore.MainInstruction = "Problemi con il caricamento dell'addin Weldeza - Geniuslab";
                errore.MainContent = "Errore emerso:\n" + ex.Message;
                errore.MainIcon = TaskDialogIcon.TaskDialogIconError;
                errore.Show();
            }
        }

        /// <summary>
        /// Writes every Settings value to disk and always returns true.
        /// </summary>
        public static bool Save()
        {
            Properties.Settings.Default.Save();
            return true;
        }

        /// <summary>
        /// Only the in-memory fields are cleared. Settings values written at login are not touched
        /// here, so Save persists whatever they hold. Cantiere and CantiereScelto keep their
        /// values.
        /// </summary>
        internal static void Disconnect()
        {
            Username = "";
            Password = "";
            Token = "";
            Logged = false;
            Save();
        }

        /// <summary>
        /// The cached Document and UIDocument are replaced only when the active document differs
        /// from the stored one. Nothing changes when they are the same.
        /// </summary>
        public static void CheckDocs(ExternalCommandData commandData)
        {
            if (Instance.Document != commandData.Application.ActiveUIDocument.Document)
            {
                Instance.Document = commandData.Application.ActiveUIDocument.Document;
                Instance.UIDocument = commandData.Application.ActiveUIDocument;
            }
        }

        /// <summary>
        /// Starts an updater executable from a fixed subfolder of the roaming application data
        /// folder.
        /// </summary>
        public void Update() 
        {
            var path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)+"\\MINEFEN\\weldeza\\";
            var Updater = path +"RevitAddinUpdater.exe";
            var azienda = "minefen-srls";
            var prodotto = "Weldeza";
            var versioneAttuale = Version;
            var argomenti = azienda + " " + prodotto + " " + versioneAttuale;

            // The surrounding quotes make the three space-separated values arrive as a single
            // command-line argument.
            Process.Start(Updater, "\"" + argomenti + "\"");
        }
    }
}
