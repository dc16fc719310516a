/*
 * The user-scoped login settings are kept through ApplicationSettingsBase and reached through the
 * synchronized Default instance. User and Token are stored as given. Password is encrypted with
 * DPAPI for the current Windows user and stored as Base64; reading it reverses both steps, so only
 * that Windows user gets the text back.
 */
using System;
using System.Security.Cryptography;
using System.Text;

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

        // Salvata cifrata per l'utente di Windows (DPAPI), mai in chiaro.
        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("")]
        public string Password
        {
            get
            {
                string salvata = (string)this["Password"];
                // The empty default is returned as is, with no decoding.
                if (string.IsNullOrEmpty(salvata))
                    return salvata;
                try
                {
                    // Base64 is decoded first, then unprotected with the same null entropy that
                    // the setter uses.
                    return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(salvata), null, DataProtectionScope.CurrentUser));
                }
                catch (Exception ex) when (ex is FormatException || ex is CryptographicException)
                {
                    // Una password salvata in chiaro da una versione precedente non vale più: va reinserita
                    return "";
                }
            }
            // Encrypting "" gives a non-empty Base64 value, so an empty password is read back
            // through decryption rather than the early return. A null value fails in GetBytes.
            set { this["Password"] = Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(value), null, DataProtectionScope.CurrentUser)); }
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
