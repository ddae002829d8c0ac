/*
 * Carries an operation's success flag together with its message.
 */
namespace SoldeVex.PriveBex.Core.Application.Message
{
    public class SolreraResult
    {
        public bool success { get; set; }
        public SolreraMessage message { get; set; }
    }
}
