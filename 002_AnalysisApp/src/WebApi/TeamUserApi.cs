/*
 * Reads the current user's team memberships from /api/teamuser and sends a new list of memberships
 * to the same endpoint. It follows the pattern of the other API classes. A cookie check comes
 * first, then a private helper builds a new RestClient with the session cookie, and any
 * non-success status is reported through WebApiHelper.MessageErrorStatusCode before null or false
 * is returned.
 */
using AnalysisApp.Models;
using AnalysisApp.Services;
using RestSharp;
using System.Collections.Generic;
using System.Windows.Forms;
using TeamAnalysis.Models;

namespace AnalysisApp.WebApi
{
    internal class TeamUserApi
    {
        #region GET
        /// <summary>
        /// No user ID is sent, so the server can only tell whose teams to return from the session
        /// cookie.
        /// </summary>
        public static List<TeamUserRes> GetAllTeamsUser()
        {
            string messageError = $"Lista Team'ów użytkownika nie została pobrana";

            if (!CookiesServices.CheckCookies())
            {
                MessageBox.Show(messageError, "HTTP 401", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }

            // Calls this class's own static Execute helper, not RestClient.Execute directly.
            var response = Execute();
            if (response.IsSuccessful)
            {
                var deserialize = new RestSharp.Serialization.Json.JsonDeserializer();
                return deserialize.Deserialize<List<TeamUserRes>>(response);
            }

            WebApiHelper.MessageErrorStatusCode(response, messageError);
            return null;
        }

        static IRestResponse Execute()
        {
            var client = new RestClient($"{Program.Url}/api/teamuser");
            client.Timeout = -1;

            RestRequest request = new RestRequest(Method.GET);
            request.AddCookie(AuthApi.AspNetCoreIdentityApplication, SettingsServices.Settings.Cookies);

            return client.Execute(request);
        }
        #endregion
        #region POST
        /// <summary>
        /// The whole list is sent as one JSON array in a single POST, and the result depends only
        /// on the status code.
        /// </summary>
        public static bool SetNewUserTeams(List<TeamUserReq> teamUserDto)
        {
            string messageError = $"Użytkownik nie został dodany do Teamu";

            if (!CookiesServices.CheckCookies())
            {
                MessageBox.Show(messageError, "HTTP 401", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            var response = SetNewUserTeamsRequest(teamUserDto);
            if (response.IsSuccessful)
            {
                return true;
            }

            WebApiHelper.MessageErrorStatusCode(response, messageError);
            return false;
        }

        private static IRestResponse SetNewUserTeamsRequest(List<TeamUserReq> teamUserDto)
        {
            var client = new RestClient($"{Program.Url}/api/teamuser/");
            client.Timeout = -1;
            RestRequest request = new RestRequest(Method.POST);
            request.AddCookie(AuthApi.AspNetCoreIdentityApplication, SettingsServices.Settings.Cookies);
            request.RequestFormat = RestSharp.DataFormat.Json;
            // An explicit RestSharp JSON serializer is set before the list is added as the body.
            request.JsonSerializer = new RestSharp.Serialization.Json.JsonSerializer();
            request.AddJsonBody(teamUserDto);
            return client.Execute(request);
        }
        #endregion
    }
}
