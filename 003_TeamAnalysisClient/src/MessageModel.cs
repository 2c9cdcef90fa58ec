/*
 * Shape of a JSON error reply; ErrorMessage reads its message field.
 */
namespace TeamAnalysis.Client
{
  public class MessageModel
  {
    public string message { get; set; }
  }
}
