/*
 * Ensures a logged-in session. It accepts still-valid stored cookies; otherwise it tries a silent
 * login with the saved user name and decrypted password, and falls back to the login dialog.
 */
using System.Windows.Forms;
using EasyCrypto;
using TeamAnalysis.Client;
using AnalysisApp.WebApi;

namespace AnalysisApp.Services
{
    public class AuthServices
    {
        public static bool CheckIfLoggedIn()
        {
            var authClient = new AuthClient();
            if (authClient.IsLogin(SettingsServices.Settings.Cookies))
                return true;

            // Without saved credentials there is nothing to try silently, so the dialog is shown
            // at once.
            if (string.IsNullOrEmpty(SettingsServices.Settings.UserName) ||
                string.IsNullOrEmpty(SettingsServices.Settings.Hash))
            {
                if (new LogInForm().ShowDialog() == DialogResult.OK)
                    return true;
                return false;
            }

            if (LogIn())
                return true;

            var logInForm = new LogInForm();
            if (logInForm.ShowDialog() == DialogResult.OK)
                return true;

            return false;
        }


        /// <summary>
        /// The password is Settings.Hash decrypted with EasyCrypto; BaseClient is updated only
        /// after a successful login, with the cookies held in Settings.
        /// </summary>
        public static bool LogIn()
        {
            var UserName = SettingsServices.Settings.UserName;
            var Password = AesEncryption.DecryptWithPassword(SettingsServices.Settings.Hash, "AES_PASSWORD_PLACEHOLDER");

            // Through AuthApi, so the renewed session is saved and sent by the program's own calls too.
            var result = new AuthApi().LogIn(new UserModel { Username = UserName, Password = Password });
            if (result) BaseClient.SetParameters(UserName, Password, SettingsServices.Settings.Cookies);
            if (result) return true;
            return false;
        }
    }
}
