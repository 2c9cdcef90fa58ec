/*
 * Manages the session with the auth endpoints. LogIn posts a hand-built JSON body, then stores the
 * returned cookie, username and password in the shared BaseClient.UserData; other clients send
 * that cookie, and ReLogin reuses the credentials. Logout posts with the current cookie, and
 * IsLogin checks whether a given cookie is still accepted and adopts it. Each method reports only
 * success or failure.
 */
using System;
using RestSharp;

namespace TeamAnalysis.Client
{
  public class AuthClient
  {
    public bool LogIn(string login, string password)
    {

      // URL jest puste
      if (string.IsNullOrEmpty(BaseClient.UserData.Url))
        return false;

      var client = new RestClient(BaseClient.UserData.Url + "/api/auth/login");
      client.Timeout = -1;
      var request = new RestRequest(Method.POST);
      request.AddHeader("Content-Type", "application/json");
      // EscapeJson keeps each credential a single JSON string, e.g. the password a"b is sent as
      // a\"b.
      request.AddParameter("application/json", "{\"username\": \"" + EscapeJson(login) + "\",\n\t\"password\": \"" + EscapeJson(password) + "\"\n}", ParameterType.RequestBody);
      IRestResponse response = client.Execute(request);
      
      // blędne haslo login
      if (!response.IsSuccessful)
        return false;

      // zaloguowane
      BaseClient.UserData.Cookies = response.Cookies[0].Value;
      // Credentials are kept so BaseClient.ReLogin can repeat this login after a 401.
      BaseClient.UserData.Username = login;
      BaseClient.UserData.Password = password;
      return true;
    }

    /// <summary>
    /// Backslashes are doubled before quotes are escaped; in the reverse order the backslash added
    /// for a quote would be doubled again. A null value passes through and concatenates as an empty
    /// string.
    /// </summary>
    private static string EscapeJson(string value)
    {
      if (value == null)
        return value;
      return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
    }

    /// <summary>
    /// Only the server session is ended; the stored cookie and credentials in UserData stay as they
    /// were.
    /// </summary>
    public bool Logout()
    {
      var client = new RestClient(BaseClient.UserData.Url+ "/api/auth/logout");
      client.Timeout = -1;
      var request = new RestRequest(Method.POST);
      request.AddCookie(".AspNetCore.Identity.Application", BaseClient.UserData.Cookies);
      request.AddHeader("Content-Type", "application/json");
      IRestResponse response = client.Execute(request);
      if (!response.IsSuccessful)
        return false;
      return true;
    }

    /// <summary>
    /// A null or empty cookie fails without a request. An accepted cookie becomes the current one,
    /// so a saved session can resume without a password.
    /// </summary>
    public bool IsLogin(string cookies)
    {
      if (string.IsNullOrEmpty(cookies))  // nieprawidłowy cookies
        return false;

      var client = new RestClient(BaseClient.UserData.Url + "/api/auth/islogin");
      client.Timeout = -1;
      var request = new RestRequest(Method.POST);
      request.AddCookie(".AspNetCore.Identity.Application", cookies);
      request.AddHeader("Content-Type", "application/json");
      var response = client.Execute(request);
      if (response.IsSuccessful)
      {
        BaseClient.UserData.Cookies = cookies;
        return true;
      }
      return false;
    }

  }
}
