/*
 * Creates teams with a POST to /api/teams and edits them with a PUT to /api/teams/{TeamId}. Both
 * public methods run the shared cookie check, send the request through a private helper, and
 * return true only for a success status. A 403 is shown as a warning carrying the message field
 * from the server's JSON body, and any other failure goes to WebApiHelper.MessageErrorStatusCode.
 * Every failure path shows a message box before returning false.
 */
using AnalysisApp.Models;
using AnalysisApp.Services;
using RestSharp;
using System;
using System.Net;
using System.Windows.Forms;
using TeamAnalysis.Client;
using TeamAnalysis.Models;

namespace AnalysisApp.WebApi
{
    internal class TeamApi
    {
        #region POST
        /// <summary>
        /// The three arguments are packed into a TeamReq by the request helper. Visibility is sent
        /// as the given enum value.
        /// </summary>
        public static bool PostAddTeam(string name, string brokerRestrictions, TeamVisibilityType visibilityType)
        {
            string messageError = $"Team nie został dodany.";

            if (!CookiesServices.CheckCookies())
            {
                MessageBox.Show(messageError, "HTTP 401", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            var response = PostAddTeamRequest(name, brokerRestrictions, visibilityType);

            if (response.IsSuccessful)
            {
                return true;
            }
            else if(response.StatusCode == HttpStatusCode.Forbidden)
            {
                // If the 403 body is not the expected JSON, the exception text is shown instead;
                // both paths end in false.
                try
                {
                    var message = new RestSharp.Serialization.Json.JsonDeserializer().Deserialize<MessageModel>(response);
                    MessageBox.Show(message.message, messageError, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return false;
                }

            }
            else
            {
                WebApiHelper.MessageErrorStatusCode(response, messageError);
            }

            return false;
            
        }

        private static IRestResponse PostAddTeamRequest(string name, string brokerRestrictions, TeamVisibilityType visibilityType)
        {
            var client = new RestClient($"{Program.Url}/api/teams");
            client.Timeout = -1;
            RestRequest request = new RestRequest(Method.POST);
            // No JsonSerializer is assigned here, so AddJsonBody uses the request's default
            // serializer.
            request.RequestFormat = RestSharp.DataFormat.Json;
            request.AddCookie(AuthApi.AspNetCoreIdentityApplication, SettingsServices.Settings.Cookies);

            var teamReq = new TeamReq()
            {
                Name = name,
                BrokerRestrictions = brokerRestrictions,
                Visibility = visibilityType,

            };

            request.AddJsonBody(teamReq);

            return client.Execute(request);
        }
        #endregion

        #region PUT
        /// <summary>
        /// The team to change is chosen by teamUser.TeamId in the URL, and the whole object is also
        /// sent as the body.
        /// </summary>
        public static bool PutEditTeam(TeamReq teamUser)
        {
            string messageError = $"Team nie został dodany.";

            if (!CookiesServices.CheckCookies())
            {
                MessageBox.Show(messageError, "HTTP 401", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            var response = PutEditTeamRequest(teamUser);

            if (response.IsSuccessful)
            {
                return true;
            }
            else if (response.StatusCode == HttpStatusCode.Forbidden)
            {
                try
                {
                    // Same 403 handling as in PostAddTeam: the server's message is shown as a
                    // warning with the local error text as its caption.
                    var message = new RestSharp.Serialization.Json.JsonDeserializer().Deserialize<MessageModel>(response);
                    MessageBox.Show(message.message, messageError, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return false;
                }

            }
            else
            {
                WebApiHelper.MessageErrorStatusCode(response, messageError);
            }

            return false;

        }

        private static IRestResponse PutEditTeamRequest(TeamReq teamUser)
        {
            var client = new RestClient($"{Program.Url}/api/teams/{teamUser.TeamId}");
            client.Timeout = -1;
            RestRequest request = new RestRequest(Method.PUT);
            request.RequestFormat = RestSharp.DataFormat.Json;
            request.AddCookie(AuthApi.AspNetCoreIdentityApplication, SettingsServices.Settings.Cookies);
            request.AddJsonBody(teamUser);

            return client.Execute(request);
        }
        #endregion


    }
}
