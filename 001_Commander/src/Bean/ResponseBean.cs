/*
 * Holds one terminal exchange's outcome: a success flag, a negative error code, and the parsed
 * transaction fields.
 */
using System.Runtime.InteropServices;

namespace Commander.Bean
{
    [ComVisible(false)]
    public class ResponseBean
    {
        public string AdditionalData = "";
        public bool Success = false;
        public int ErrorCode = 0;
        public Transaction TransactionInfo = null;
    }
}
