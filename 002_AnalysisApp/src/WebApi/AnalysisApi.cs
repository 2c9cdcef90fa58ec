/*
 * Fetches, uploads and downloads analyses through AnalysisClient, each after the same cookie check
 * that the other API classes use. Get holds the recovery logic. On success it resets the shared
 * counters and copies the client's cookies back into settings. A 401 is retried once while the
 * session still checks out. A missing response waits ten seconds, retries once silently if still
 * logged in, and otherwise asks the user to retry or cancel. Other errors are counted and reported
 * only now and then. Create and Download simply return whether the status was a success.
 */
using AnalysisApp.Services;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using TeamAnalysis.Client;
using TeamAnalysis.Models;


namespace AnalysisApp.WebApi
{
    internal class AnalysisApi
    {
        #region GET
        /// <summary>
        /// These flags are static, so they are shared by every caller. error allows one silent
        /// retry after a lost connection. unauthorizedCount limits 401 retries, and errorCount how
        /// often other errors are shown.
        /// </summary>
        static bool error = false;
        static int errorCount = 0;
        static int unauthorizedCount = 0;
        /// <summary>
        /// Returns null on a failed cookie check or a Cancel, and an empty list when the 401 retry
        /// is used up or an error is only counted. Each retry is a recursive call, and Thread.Sleep
        /// blocks the calling thread for ten seconds on every pass with no response.
        /// </summary>
        public static List<AnalyzeDto> Get(
            DateTime? from = null,
            int? teamId = null
        )
        {
            string messageError = $"Nowe analizy nie zostały pobrane";
            if (!CookiesServices.CheckCookies())
            {
                System.Windows.Forms.MessageBox.Show(messageError, "HTTP 401", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return null;
            }

            var client = new AnalysisClient();
            var analyzes = client.Get(from, null, teamId);
            if (client.Response.IsSuccessful)
            {
                error = false;
                errorCount = 0;
                unauthorizedCount = 0;

                // Stores the session value that came back with this response, so later requests
                // send the latest cookie.
                SettingsServices.Settings.Cookies = client.Cookies;
                return analyzes;
            }
            else if (client.Response.StatusCode == HttpStatusCode.Unauthorized)
            {
                unauthorizedCount++;
                // The first 401 raises unauthorizedCount to 1 and allows one retry while the
                // session still checks out. A 401 on that retry raises it to 2 and stops the
                // retries; the count then starts again for the next call.
                if (AuthServices.CheckIfLoggedIn() && unauthorizedCount < 2)
                    return Get(from, teamId);
                unauthorizedCount = 0;
            }
            else if (client.Response.StatusCode == 0)
            {
                Thread.Sleep(10000);
                AuthClient clientAuth = new AuthClient();
                // The first no-response pass with a valid session sets error and retries without
                // asking. A second one before any success finds error true and falls through to
                // the dialog.
                if (error == false && clientAuth.IsLogin(SettingsServices.Settings.Cookies))
                {
                    error = true;
                    return Get(from, teamId);
                }

                var result = System.Windows.Forms.MessageBox.Show("Brak połączenia z Internetem", "", System.Windows.Forms.MessageBoxButtons.RetryCancel, System.Windows.Forms.MessageBoxIcon.Information);
                if (result == System.Windows.Forms.DialogResult.Retry)
                    return Get(from, teamId);

                return null;
            }
            else
            {
                errorCount++;

                // Example: failures one to ten stay silent, the eleventh shows the message and
                // resets the count, and a success also resets it.
                if (errorCount > 10)
                {
                    WebApiHelper.MessageErrorStatusCode(client.Response, messageError);
                    errorCount = 0;
                }
            }

            return new List<AnalyzeDto>();
        }
        #endregion

        #region POST
        public static bool Create(AnalizeSendDto analize)
        {
            string messageError = $" Analiza nie została przesłana";

            if (!CookiesServices.CheckCookies())
            {
                System.Windows.Forms.MessageBox.Show(messageError, "HTTP 401", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return false;
            }

            var client = new AnalysisClient();
            // The outcome is read from client.Response after the call, not from a return value.
            client.Create(analize);

            if (client.Response.IsSuccessful)
            {
                return true;
            }

            WebApiHelper.MessageErrorStatusCode(client.Response, messageError);
            return false;
        }
        #endregion

        #region Download
        public static bool Download(int teamId, string filename)
        {
            string messageError = $"Analiza nie została przesłana";

            if (!CookiesServices.CheckCookies())
            {
                System.Windows.Forms.MessageBox.Show(messageError, "HTTP 401", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return false;
            }

            var client = new AnalysisClient();
            // The file is saved under Program.DefaultPath with the given file name.
            client.Download(teamId, Program.DefaultPath, filename);

            if (client.Response.IsSuccessful)
            {
                return true;
            }

            WebApiHelper.MessageErrorStatusCode(client.Response, messageError);
            return false;
        }
        #endregion
    }
}
