/*
 * Turns failed REST responses into message boxes and provides a generic request sender that uses
 * the same base URL and session cookie as the other API wrappers. MessageErrorStatusCode prefers
 * the server's own message and falls back to texts chosen by status code.
 */
using RestSharp;
using System.Net;
using System.Windows.Forms;
using TeamAnalysis.Client;

namespace AnalysisApp.WebApi
{
    public class WebApiHelper
    {
        /// <summary>
        /// Exactly one box is shown. If the body is a JSON object with a non-null message, that
        /// text is shown under the caller's err caption. Otherwise the status code decides: 401,
        /// then 500, then a generic unavailable text.
        /// </summary>
        public static void MessageErrorStatusCode(IRestResponse response, string err)
        {
            try
            {
                var deserialize = new RestSharp.Serialization.Json.JsonDeserializer();
                MessageModel message = deserialize.Deserialize<MessageModel>(response);
                if (message != null && message.message != null)
                {
                    MessageBox.Show(message.message, err, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }
            catch
            { }

            // Reached when deserialization throws, which the empty catch swallows, or when it
            // yields no message.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                MessageBox.Show(err, "HTTP " + response.StatusCode.ToString(),
                MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (response.StatusCode == HttpStatusCode.InternalServerError)
            {
                MessageBox.Show(err + "\r\nBłąd HTTP 500 serwera. Skontaktuj się z prducentem oprogramowania", "HTTP " + response.StatusCode.ToString(),
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Every other status, for example 404 or 503, ends up here with the generic text
            // prepended to err.
            MessageBox.Show("Tymczasowy brak dostępu do usługi. Spróbuj za kilka minut\r\n" + err, "HTTP " + response.StatusCode.ToString(),
                MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Sends a request with no body to Program.Url + "/api/" + action using the stored cookie,
        /// and returns the raw response. The caller checks the status itself.
        /// </summary>
        public static RestSharp.IRestResponse SendRequest(string action, RestSharp.Method method)
        {
            RestClient client = new RestClient(Program.Url + "/api/" + action);
            client.Timeout = -1;
            var request = new RestRequest(method);
            request.AddCookie(AuthApi.AspNetCoreIdentityApplication, Services.SettingsServices.Settings.Cookies);
            return client.Execute(request);
        }
    }
}
