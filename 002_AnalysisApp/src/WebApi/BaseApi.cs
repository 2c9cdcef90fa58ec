/*
 * Keeps the last response of an API call and turns it into readable text. It uses the JSON message
 * field when one is present, otherwise the raw body, and a text built from the status code when
 * deserialization throws.
 */
using RestSharp;
using RestSharp.Serialization.Json;
using TeamAnalysis.Client;

namespace AnalysisApp.WebApi
{
    public class BaseApi
    {
        public IRestResponse Response { get; set; }
        public string ErrorMessage
        {
            get
            {
                string error = "";
                try
                {
                    var deserialize = new RestSharp.Serialization.Json.JsonDeserializer();
                    var message = deserialize.Deserialize<MessageModel>(Response);

                    // A body without a message field falls back to the whole response content.
                    if (message.message != null)
                    {
                        error = message.message;
                    }
                    else
                    {
                        error = Response.Content;
                    }
                }
                catch
                {
                    error = $"Błęd HTML: {Response.StatusCode.ToString()}";
                }

                return error;
            }
        }
    }
}
