/*
 * Wraps a single password string as the whole request body.
 */
namespace TeamAnalysis.Models
{
    public class PasswordReq
    {
        public string Password { get; set; }
    }
}
