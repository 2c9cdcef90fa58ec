/*
 * Shared connection state: server URL, login credentials and session cookie.
 */
namespace TeamAnalysis.Client
{
  public class UserModel
  {
    public string Url { get; set; }
    public string Username { get; set; }
    public string Password { get; set; }
    public string Cookies { get; set; }
  }
}
