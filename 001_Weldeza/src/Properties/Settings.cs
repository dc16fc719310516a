namespace Weldeza.Properties
{
    // Impostazioni dell'utente, salvate da Save e riportate ai valori vuoti da Reset.
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("")]
        public string User
        {
            get { return (string)this["User"]; }
            set { this["User"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("")]
        public string Password
        {
            get { return (string)this["Password"]; }
            set { this["Password"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("")]
        public string Token
        {
            get { return (string)this["Token"]; }
            set { this["Token"] = value; }
        }
    }
}
