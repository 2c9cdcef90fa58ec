/*
 * Logs in, logs out and checks the session against the server's auth endpoints, keeping the
 * session cookie in SettingsServices.Settings for every other API class to send. LogIn is an
 * instance method that keeps its response in the inherited Response property, so
 * BaseApi.ErrorMessage can describe a failed login. Logout and IsLogin are static. A login saves
 * the cookie and its expiry to disk, while logout and a 401 from IsLogin only clear the value in
 * memory.
 */
using AnalysisApp.Services;
using RestSharp;
using System;
using System.Net;

namespace AnalysisApp.WebApi
{
    public class AuthApi : BaseApi
    {
        public const string AspNetCoreIdentityApplication = ".AspNetCore.Identity.Application";

        public static string lastError;

        public bool LogIn(TeamAnalysis.Client.UserModel user)
        {

            var client = new RestClient($"{Program.Url}/api/auth/login");
            client.Timeout = -1;
            var request = new RestRequest(Method.POST);
            request.AddHeader("Content-Type", "application/json");
            var body = Newtonsoft.Json.JsonConvert.SerializeObject(new { username = user.Username, password = user.Password });
            request.AddParameter("application/json", body, ParameterType.RequestBody);

            Response = client.Execute(request);
            if (Response.IsSuccessful == false)
                return false;

            // Takes the first returned cookie as the session. A successful response that carries
            // no cookies would throw here on the index.
            SettingsServices.Settings.Cookies = Response.Cookies[0].Value;
            SettingsServices.Settings.Cookies_Expires = Response.Cookies[0].Expires;
            SettingsServices.Save();
            return true;
        }

        public static bool Logout()
        {
            var client = new RestClient($"{Program.Url}/api/auth/logout");
            client.Timeout = -1;
            var request = new RestRequest(Method.POST);

            request.AddCookie(AspNetCoreIdentityApplication, SettingsServices.Settings.Cookies);
            request.AddHeader("Content-Type", "application/json");
            var response = client.Execute(request);

            if (response.IsSuccessful == false)
                return false;

            SettingsServices.Settings.Cookies = "";
            return true;
        }

        public static bool IsLogin()
        {
            // With no stored cookie it answers false without making a network call.
            if (String.IsNullOrEmpty(SettingsServices.Settings.Cookies))
                return false;

            var client = new RestClient($"{Program.Url}/api/auth/islogin");
            client.Timeout = -1;

            var request = new RestRequest(Method.POST);
            request.AddCookie(AspNetCoreIdentityApplication, SettingsServices.Settings.Cookies);
            request.AddHeader("Content-Type", "application/json");

            var response = client.Execute(request);
            if(response.IsSuccessful)
            {
                return true;
            }
            else if(response.StatusCode == HttpStatusCode.Unauthorized)
            {
                // Only a 401 clears the cookie. Other failures, such as no connection, leave it in
                // place so that a later check can still succeed.
                SettingsServices.Settings.Cookies = "";
            }

            return false;
        }

    }
}
