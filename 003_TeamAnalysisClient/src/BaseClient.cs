/*
 * Base for the API clients. It holds one static UserModel shared by all clients and each
 * instance's last reply. SetUrl creates that model, so it must run before SetParameters or any
 * request. ErrorMessage turns the last reply into text, ReLogin renews the cookie with the stored
 * credentials, and SendRequest sends a plain call.
 */
using RestSharp;
using RestSharp.Serialization.Json;
using RestSharp.Extensions;
using RestSharp.Deserializers;


namespace TeamAnalysis.Client
{
  public class BaseClient
  {
    public IRestResponse Response { set; get; }
    /// <summary>
    /// Static, so one login and cookie serve every client instance and AuthClient.
    /// </summary>
    static internal UserModel UserData { set; get; }

    public static void SetUrl(string url)
    {
      if (UserData==null)
        UserData = new UserModel();
      UserData.Url = url;
    }

    /// <summary>
    /// UserData must already exist, created by SetUrl.
    /// </summary>
    public static void SetParameters(string login, string passwd, string cookies)
    {
      UserData.Username = login;
      UserData.Password = passwd;
      UserData.Cookies = cookies;
    }

    public string Cookies { get => UserData.Cookies; }

    public string ErrorMessage
    {
      get
      {
        // Tries a JSON body with a message field, falls back to the raw content when that field is
        // absent, and to the status code when parsing throws.
        var msg = "";
        try
        {
          var errorMessage = new JsonDeserializer().Deserialize<MessageModel>(this.Response);
          if (errorMessage.message != null)
            msg = errorMessage.message;
          else
            msg = this.Response.Content;
        }
        catch
        {
          msg = "Błęd HTML: " + this.Response.StatusCode;
        }
        return msg;
      }
    }
    public bool ReLogin()
    {
      return new AuthClient().LogIn(UserData.Username, UserData.Password);
      
    }

    /// <summary>
    /// Builds the URL as Url + "/api/" + action, e.g. "analysis" gives Url/api/analysis, with only
    /// the cookie attached.
    /// </summary>
    public IRestResponse SendRequest(string action, RestSharp.Method method)
    {
      var client = new RestClient(UserData.Url+"/api/"+action);
      client.Timeout = -1;
      var request = new RestRequest(method);
      request.AddCookie(".AspNetCore.Identity.Application", UserData.Cookies);
      return Response = client.Execute(request);
    }
  }
}
