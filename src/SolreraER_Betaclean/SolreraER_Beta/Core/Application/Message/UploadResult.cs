/*
 * Upload outcome: an untyped data list, error, success and warning counts, and a message. Program
 * serializes it to JSON.
 */
using System.Collections;

namespace SoldeVex.PriveBex.Core.Application.Message
{
    public class UploadResult
    {
        public ArrayList data { get; set; }
        public int totalError { get; set; }
        public int totalSucces { get; set; }
        public int totalWarning { get; set; }
        public SolreraMessage message { get; set; }
    }
}
