/*
 * Wraps the server's team user request endpoints for a Windows Forms client: listing all requests,
 * listing the caller's own, adding a request by team name, and posting a changed request. Each
 * public method first checks the stored cookies with CookiesServices.CheckCookies and, if that
 * fails, shows an error box and returns null or false without any network call. Otherwise it calls
 * a private builder that creates a fresh RestClient, attaches the saved session cookie and
 * executes synchronously. On success the JSON body is deserialized; on failure
 * WebApiHelper.MessageErrorStatusCode shows the error, so callers get null or false after the user
 * has already been told.
 */
using AnalysisApp.Models;
using RestSharp;
using System.Collections.Generic;
using System.Windows.Forms;
using TeamAnalysis.Models;

namespace AnalysisApp.WebApi
{
    public class TeamUserRequestsApi
    {
        /// <summary>
        /// Returns null both when the cookie check fails and when the server answers with an error,
        /// so a null result cannot tell the caller which one happened.
        /// </summary>
        public static List<TeamUserRequestDto> Get()
        {
            string errorMessage = "Lista zapytań użytkowników nie została pobrana";

            // Rejected locally with a fixed 401 caption, before any request is built.
            if (!CookiesServices.CheckCookies())
            {
                MessageBox.Show(errorMessage, "HTTP 401", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }

            var response = GetRequests();
            if (response.IsSuccessful)
            {
                var deserialize = new RestSharp.Serialization.Json.JsonDeserializer();
                // Deserializes the whole response body as a JSON array of request DTOs.
                return deserialize.Deserialize<List<TeamUserRequestDto>>(response);
            }
            else
            {
                WebApiHelper.MessageErrorStatusCode(response, errorMessage);
                return null;
            }
        }

        private static IRestResponse GetRequests()
        {
            RestClient client = new RestClient(Program.Url + "/api/TeamUserRequests/");
            client.Timeout = -1;
            var request = new RestRequest(Method.GET);
            // The server sees the user only through this cookie, whose name comes from AuthApi and
            // whose value comes from the saved settings. Without it the endpoint would answer 401.
            request.AddCookie(AuthApi.AspNetCoreIdentityApplication, Services.SettingsServices.Settings.Cookies);
            return client.Execute(request);
        }

        public static List<TeamUserRequestDto> GetMy()
        {
            string errorMessage = "Lista zapytań użytkowników nie została pobrana";

            if (!CookiesServices.CheckCookies())
            {
                MessageBox.Show(errorMessage, "HTTP 401", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }

            var response = GetMyRequests();
            if (response.IsSuccessful)
            {
                var deserialize = new RestSharp.Serialization.Json.JsonDeserializer();
                return deserialize.Deserialize<List<TeamUserRequestDto>>(response);
            }
            else
            {
                WebApiHelper.MessageErrorStatusCode(response, errorMessage);
                return null;
            }
        }

        private static IRestResponse GetMyRequests()
        {
            // Same address as GetRequests except for the trailing 0 segment.
            RestClient client = new RestClient(Program.Url + "/api/TeamUserRequests/0");
            client.Timeout = -1;
            var request = new RestRequest(Method.GET);
            request.AddCookie(AuthApi.AspNetCoreIdentityApplication, Services.SettingsServices.Settings.Cookies);
            return client.Execute(request);
        }

        /// <summary>
        /// The result is read as a list of UserDto, not request DTOs, so it depends on the server
        /// returning users from this POST.
        /// </summary>
        public static List<UserDto> Add(string teamName)
        {
            string errorMessage = "Zgłoszenie nie zostało dodane";

            if (!CookiesServices.CheckCookies())
            {
                MessageBox.Show(errorMessage, "HTTP 401", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }

            var response = AddRequest(teamName);
            if (response.IsSuccessful)
            {
                var deserialize = new RestSharp.Serialization.Json.JsonDeserializer();
                return deserialize.Deserialize<List<UserDto>>(response);
            }
            else
            {
                WebApiHelper.MessageErrorStatusCode(response, errorMessage);
                return null;
            }
        }

        private static IRestResponse AddRequest(string teamName)
        {
            RestClient client = new RestClient(Program.Url + "/api/TeamUserRequests/");
            client.Timeout = -1;
            var request = new RestRequest(Method.POST);
            request.AddCookie(AuthApi.AspNetCoreIdentityApplication, Services.SettingsServices.Settings.Cookies);
            request.RequestFormat = DataFormat.Json;
            request.JsonSerializer = new RestSharp.Serialization.Json.JsonSerializer();
            // The anonymous object takes its property name from the variable, giving a body of the
            // form {"teamName": value}.
            var name = new { teamName };
            request.AddJsonBody(name);
            return client.Execute(request);
        }

        /// <summary>
        /// Only the success flag of the response is used. The body returned by the server is never
        /// read.
        /// </summary>
        public static bool Edit(TeamUserRequestDto teamUserDto)
        {
            string errorMessage = "Nie udało się zmienić statusu zgłoszenia dla wybranego użytkownika";

            if (!CookiesServices.CheckCookies())
            {
                MessageBox.Show(errorMessage, "HTTP 401", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            var response = EditRequest(teamUserDto);
            if (response.IsSuccessful)
            {
                return true;
            }
            else
            {
                WebApiHelper.MessageErrorStatusCode(response, errorMessage);
                return false;
            }
        }

        private static IRestResponse EditRequest(TeamUserRequestDto teamUserDto)
        {
            // The request's Id goes into the URL, and the whole DTO is also sent as the JSON body
            // of a POST.
            RestClient client = new RestClient(Program.Url + "/api/TeamUserRequests/" + teamUserDto.Id.ToString());
            client.Timeout = -1;
            var request = new RestRequest(Method.POST);
            request.AddCookie(AuthApi.AspNetCoreIdentityApplication, Services.SettingsServices.Settings.Cookies);
            request.RequestFormat = DataFormat.Json;
            request.JsonSerializer = new RestSharp.Serialization.Json.JsonSerializer();
            request.AddJsonBody(teamUserDto);
            return client.Execute(request);
        }
    }
}
