/*
 * Wraps the analysis endpoints of the web API: it lists analyses with optional date and team
 * filters, uploads a new analysis as form fields plus optional files, and saves a team's file to
 * disk. Each method builds a fresh RestClient from the shared static UserData.Url and sends the
 * stored identity cookie. The reply is kept in the inherited Response property, so callers can
 * read ErrorMessage or the status after a null or false result. Only Get retries after a 401, by
 * logging in again with the stored credentials. BaseClient.SetUrl must have run first so that
 * UserData exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using RestSharp;
using RestSharp.Extensions;
using RestSharp.Serialization;
using RestSharp.Serialization.Json;
using RestSharp.Serializers;
using TeamAnalysis.Models;

namespace TeamAnalysis.Client
{
  public class AnalysisClient : BaseClient
  {
    public List<AnalyzeDto> Get(DateTime? from=null, DateTime? to=null, int? teamId=null)
    {
      var client = new RestClient(UserData.Url + "/api/analysis");
      client.Timeout = -1;
      var request = new RestRequest(Method.GET);
      request.AddCookie(".AspNetCore.Identity.Application", UserData.Cookies);
      request.RequestFormat = DataFormat.Json;
      request.JsonSerializer = new RestSharp.Serialization.Json.JsonSerializer();
      // On a GET, RestSharp sends these parameters in the query string, so this flag goes with
      // every list request.
      request.AddParameter("desktop", true);
      // The "o" round-trip format is ISO 8601 and keeps fractional seconds and the offset or kind,
      // so the server gets the exact instant.
      if (from!=null) request.AddParameter("from", from.Value.ToString("o"));
      if (to!=null) request.AddParameter("to", to.Value.ToString("o"));
      if (teamId!=null) request.AddParameter("teamId", teamId.Value);
      // Stored before any check so the caller can inspect the reply when this method returns null.
      Response = client.Execute(request);
      if (Response.IsSuccessful)
        return new RestSharp.Serialization.Json.JsonDeserializer().Deserialize<List<AnalyzeDto>>(Response);

      // Only a 401 leads to a retry; any other failure falls through to null.
      if (Response.StatusCode==HttpStatusCode.Unauthorized)
      {
        if (ReLogin())
        {
          // The request still holds the old cookie; updating by name replaces it with the one
          // ReLogin just stored instead of adding a second one.
          request.AddOrUpdateParameter(".AspNetCore.Identity.Application", UserData.Cookies, ParameterType.Cookie);
          Response = client.Execute(request);
          if (Response.IsSuccessful)
            return new RestSharp.Serialization.Json.JsonDeserializer().Deserialize<List<AnalyzeDto>>(Response);
        }
      }
      // Null covers a failed first call, a failed re-login and a failed retry; Response holds the
      // last reply seen.
      return null;
    }

    /// <summary>
    /// Parameters on a POST go as form fields, and become multipart parts once a file is attached.
    /// There is no re-login here; a 401 just gives false.
    /// </summary>
    public bool Create(AnalizeSendDto analize)
    {
      var client = new RestClient(UserData.Url + "/api/analysis");
      client.Timeout = -1;
      var request = new RestRequest(Method.POST);
      request.AddCookie(".AspNetCore.Identity.Application", UserData.Cookies);
      request.AddParameter("TeamId", analize.TeamId);
      request.AddParameter("Symbol", analize.Symbol);
      request.AddParameter("Period", analize.Period);
      request.AddParameter("Note", analize.Note);
      request.AddParameter("Status", analize.Status);
      request.AddParameter("Status2", analize.Status2);
      request.AddParameter("Scenario", analize.Scenario);
      request.AddParameter("CorrectionAmount", analize.CorrectionAmount);
      // Each file is optional and is attached from its full path only when set.
      if (analize.TemplateFile != null)
        request.AddFile("TemplateFile", analize.TemplateFile.FullName);
      if (analize.ImageFile != null)
        request.AddFile("ImageFile", analize.ImageFile.FullName);
      if (analize.AudioFile != null)
        request.AddFile("AudioFile", analize.AudioFile.FullName);
      Response = client.Execute(request);
      if (Response.IsSuccessful)
        return true;
      return false;
    }

    public bool Download(int teamId, string path, string filename)
    {
      var client = new RestClient(UserData.Url + "/api/analysis/DownloadFile");
      client.Timeout = -1;
      var request = new RestRequest(Method.GET);
      request.AddCookie(".AspNetCore.Identity.Application", UserData.Cookies);
      request.RequestFormat = DataFormat.Json;
      request.JsonSerializer = new RestSharp.Serialization.Json.JsonSerializer();
      request.AddParameter("teamid", teamId);
      request.AddParameter("filename", filename);
      Response = client.Execute(request);
      if (Response.IsSuccessful)
      {
        // Makes a subfolder named after the team, e.g. path "C:\data" and teamId 7 give
        // "C:\data\7\".
        var folder = Path.Combine(path, teamId + "\\");
        if (!System.IO.Directory.Exists(folder))
        {
          System.IO.Directory.CreateDirectory(folder);
        }
        // The file lands inside that team folder, e.g. "C:\data\7\" plus filename, written from
        // the raw response bytes.
        var filenamePath = Path.Combine(path, teamId + "\\" + filename);
        
        Response.RawBytes.SaveAs(filenamePath);
        return true;

      }

      return false;
    }
  }
}
