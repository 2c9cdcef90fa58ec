/*
 * Wraps the admin team-membership endpoints with RestSharp, so that a team's users can be listed,
 * a user added to a team, or a membership removed. Each public method first runs
 * CookiesServices.CheckCookies. If that fails, it shows an HTTP 401 message box and returns null
 * or false without touching the network. Otherwise a private helper builds a new RestClient for
 * the call, attaches the stored session cookie and executes the request synchronously. Any
 * non-success status goes to WebApiHelper.MessageErrorStatusCode, so callers must handle null or
 * false as an already reported failure.
 */
using AnalysisApp.Models;
using AnalysisApp.Services;
using RestSharp;
using System.Collections.Generic;
using System.Windows.Forms;
using TeamAnalysis.Models;


namespace AnalysisApp.WebApi
{
    internal class AdminTeamUserApi
    {
        #region GET
        /// <summary>
        /// Returns the users deserialized from the JSON body, or null when the cookie check fails
        /// or the status is not a success.
        /// </summary>
        public static List<UserDto> GetUserInTeam(int teamID)
        {
            string messageError = $"Lista Team'ów użytkownika nie została pobrana";

            if (!CookiesServices.CheckCookies())
            {
                MessageBox.Show(messageError, "HTTP 401", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }

            var response = GetUserInTeamRequest(teamID);
            if (response.IsSuccessful)
            {
                var deserialize = new RestSharp.Serialization.Json.JsonDeserializer();
                return deserialize.Deserialize<List<UserDto>>(response);
            }

            WebApiHelper.MessageErrorStatusCode(response, messageError);
            return null;
        }

        private static IRestResponse GetUserInTeamRequest(int teamID)
        {
            var client = new RestClient($"{Program.Url}/api/adminteamusers/{teamID}");
            client.Timeout = -1;

            RestRequest request = new RestRequest(Method.GET);
            // Sends the cookie value saved in settings by AuthApi.LogIn under the identity cookie
            // name that every API class uses.
            request.AddCookie(AuthApi.AspNetCoreIdentityApplication, SettingsServices.Settings.Cookies);

            return client.Execute(request);
        }

        #endregion

        #region POST
        /// <summary>
        /// On success it returns the same object it was given, not data from the server, and the
        /// response body is ignored.
        /// </summary>
        public static AdminTeamUserReq AddUser(AdminTeamUserReq teamUserDto)
        {
            string messageError = $"Użytkownik nie został dodany do Teamu";

            if (!CookiesServices.CheckCookies())
            {
                MessageBox.Show(messageError, "HTTP 401", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }

            var response = AddUserRequest(teamUserDto);
            if (response.IsSuccessful)
            {
                return teamUserDto;
            }

            WebApiHelper.MessageErrorStatusCode(response, messageError);
            return null;
        }

        private static IRestResponse AddUserRequest(AdminTeamUserReq teamUserDto)
        {
            var client = new RestClient($"{Program.Url}/api/adminteamusers/");
            client.Timeout = -1;
            RestRequest request = new RestRequest(Method.POST);
            request.AddCookie(AuthApi.AspNetCoreIdentityApplication, SettingsServices.Settings.Cookies);
            request.RequestFormat = RestSharp.DataFormat.Json;
            // An explicit RestSharp JSON serializer is set before AddJsonBody, so the body is
            // written with that serializer.
            request.JsonSerializer = new RestSharp.Serialization.Json.JsonSerializer();
            request.AddJsonBody(teamUserDto);
            return client.Execute(request);
        }

        /// <summary>
        /// Returns true only for a success status; every false path has already shown a message
        /// box.
        /// </summary>
        public static bool DeleteUserInTeam(UserDto userDto)
        {
            string messageError = $"Użytkownik nie został dodany do Teamu";

            if (!CookiesServices.CheckCookies())
            {
                MessageBox.Show(messageError, "HTTP 401", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            var response = DeleteUserInTeamRequest(userDto);
            if (response.IsSuccessful)
            {
                return true;
            }

            WebApiHelper.MessageErrorStatusCode(response, messageError);
            return false;
        }

        private static IRestResponse DeleteUserInTeamRequest(UserDto userDto)
        {
            // The URL uses the membership's TeamUserId, not a user or team ID, so userDto must
            // carry the ID of the membership record.
            var client = new RestClient($"{Program.Url}/api/adminteamusers/{userDto.TeamUserId.ToString()}");
            client.Timeout = -1;
            RestRequest request = new RestRequest(Method.DELETE);
            request.AddCookie(AuthApi.AspNetCoreIdentityApplication, SettingsServices.Settings.Cookies);
            return client.Execute(request);
        }
        #endregion
    }
}
