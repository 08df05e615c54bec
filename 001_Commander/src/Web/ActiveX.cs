/*
 * Exposes initialisation and purchase to COM callers through the shared POSManager. It returns the
 * purchase result as a JSON string, so callers get plain text.
 */
using Commander.Bean;
using System.Runtime.InteropServices;
using System.Web.Script.Serialization;
using AltaDex.Enums;

namespace Commander.Web
{
    [ComVisible(true)]
    public class ActiveX
    {
        [ComVisible(true)]
        public bool Init(string Com, string baudRate, int timeOut)
        {
            return POSManager.Instance.Init(Com, baudRate, timeOut);
        }

        [ComVisible(true)]
        public string Purchase(string Amount, string AdditionalData, int? CodePage = 1, int? PrintType = 0)
        {
            ResponseBean response = POSManager.Instance.Purchase(Amount, AdditionalData,
                                                                     (CodePages?) CodePage,
                                                                     (PrintTypes?) PrintType);
            var jsonSerializer = new JavaScriptSerializer();
            // The JSON includes Success, ErrorCode, AdditionalData and the nested TransactionInfo,
            // which is null when nothing parsed.
            return jsonSerializer.Serialize(response);
        }
    }
}
