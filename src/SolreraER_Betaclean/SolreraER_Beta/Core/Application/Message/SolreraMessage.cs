/*
 * An id and text pair, passed by reference into each upload call.
 */
namespace SoldeVex.PriveBex.Core.Application.Message
{
    public class SolreraMessage
    {
        public string id { get; set; }
        public string text { get; set; }
    }
}
