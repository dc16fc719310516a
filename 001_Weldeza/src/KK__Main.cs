/*
 * Hooks the add-in into Revit's startup and shutdown, passing both events to KK_RevitApp, and
 * defines plain data classes for a login reply: a token with its type, and a user record holding
 * lists of contacts. The data classes carry no logic. Their lowercase, underscored property names
 * let System.Text.Json match JSON keys by exact name without attributes.
 */
using System;
using System.Collections.Generic;
using System.Runtime;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text.Json;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Color = System.Drawing.Color;
using Weldeza;


namespace Weldeza
{
    public class WeldezaAddin : IExternalApplication
    {
        // Variabili
        private string AssemblyPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
        /// <summary>
        /// Pack URI naming the image kera32x32.png, compiled as a resource into the Weldeza
        /// assembly.
        /// </summary>
        private Uri _iconaStandard = new Uri("pack://application:,,,/Weldeza;component/Resources/kera32x32.png");


        // Chiudi plug in
        public Result OnShutdown(UIControlledApplication application)
        {
            // Revit calls this once on unload. KK_RevitApp.Save runs before Instance.Update, and
            // Succeeded is returned after both return.
            KK_RevitApp.Save();
            KK_RevitApp.Instance.Update();
            return Result.Succeeded;
        }
    

        // Apertura del plug in
        public Result OnStartup(UIControlledApplication application)
        {
            // Revit calls this once when it loads the add-in, and the controlled application is
            // handed to KK_RevitApp.Init.
            KK_RevitApp.Init(application);
            return Result.Succeeded;
        }
    }
    
    public class LoginResponse
        {
        public string access_token { get; set; }
        public string token_type { get; set; }
        public UserData user_data { get; set; }
    }
    
    public class UserData
        {
        public int id { get; set; }
        public string business { get; set; }
        public string email { get; set; }
        public string firstname { get; set; }
        public string lastname { get; set; }
        public string countries { get; set; }
        public string role_type { get; set; }
        public bool flg_internal { get; set; }
        public RefUsers ref_users { get; set; }
        /// <summary>
        /// Typed as object, so group entries carry no fixed shape.
        /// </summary>
        public List<object> groups { get; set; }
    }
    
    public class RefUsers
    {
        /// <summary>
        /// Three lists of name and email pairs with identical shapes, kept as separate classes.
        /// </summary>
        public List<RefAgentEd> ref_agent_ed { get; set; }
        public List<RefAgentPo> ref_agent_pos { get; set; }
        public List<RefFieldEd> ref_field_ed { get; set; }
    }
    
    public class RefAgentEd
    {
        public string name { get; set; }
        public string email { get; set; }
    }
    
    public class RefAgentPo
    {
        public string name { get; set; }
        public string email { get; set; }
    }
    
    public class RefFieldEd
    {
        public string name { get; set; }
        public string email { get; set; }
    }
}
