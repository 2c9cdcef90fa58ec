/*
 * Checks the stored session cookies before use: with none it shows the log-in dialog, and once
 * they are past expiry it logs in again.
 */
using AnalysisApp.Models;
using AnalysisApp.Services;
using System;

namespace AnalysisApp
{
  public class CookiesServices
  {
    public static bool CheckCookies()
    {
      Settings settings = SettingsServices.Settings;
      if (settings.Cookies == null)
      {
        LogInForm logInForm = new LogInForm();
        return (logInForm.ShowDialog() == System.Windows.Forms.DialogResult.OK);
      }
      else if (settings.Cookies_Expires < DateTime.Now && settings.Cookies_Expires != new DateTime(1, 1, 1))
      {
        // A default (year 1) expiry date never counts as expired.
        return AuthServices.LogIn();
      }
      return true;
    }
  }
}
