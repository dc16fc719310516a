/*
 * A login dialog that fills in saved credentials and closes with a DialogResult telling the caller
 * whether to log in. OK and SSO both set DialogResult to true and record the chosen kind in Login;
 * Cancel sets it to false. Disconnect clears the fields and the stored settings but keeps the
 * window open.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldeza.Windows
{
    public partial class LoginWindow : Window
    {
        internal TipoLogin Login { get; private set; }

        public LoginWindow()
        {
            InitializeComponent();

            // Window size set manually.
            Height = 500;
            Width = 350;

            // Restore last credentials if exist
            var lastLogin = Properties.Settings.Default.User;
            var lastPassword = Properties.Settings.Default.Password;
            // The fields are filled only when both the saved username and the saved password are
            // non-blank, so a half-saved pair leaves the form empty.
            if (!string.IsNullOrWhiteSpace(lastLogin) && !string.IsNullOrWhiteSpace(lastPassword))
            {
                UsernameBox.Text = lastLogin;
                PasswordBox.Password = lastPassword;
            }
        }

        // Registration page
        private void RegistratiClick(object sender, RoutedEventArgs e)
        {
            
            System.Diagnostics.Process.Start("https://portale.example/it/signup/eyJoYXNfcmV2aXRfcGx1Z2luIjp0cnVlfQ==");
          
            // Closes without setting DialogResult or Login.
            this.Close();
        }

        // Manual login
        void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            // The caller should read Login only after DialogResult is true, because Cancel leaves
            // it unset.
            Login = TipoLogin.Normale;
            this.Close();
        }

        // No login / Exit
        void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }

        // Disconnect account
        void Disconnetti_Click(object sender, RoutedEventArgs e)
        {
            UsernameBox.Text = "";
            PasswordBox.Password = "";
            // Reset restores all application settings to their defaults, not only User and
            // Password.
            Properties.Settings.Default.Reset();
            KK_RevitApp.Disconnect();
        }

        // SSO login
        void SSOLogin(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Login = TipoLogin.SSO;
            this.Close();
        }
    }
}
