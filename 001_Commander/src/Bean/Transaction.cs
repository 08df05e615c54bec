/*
 * Carries the text values parsed from one terminal response, one property per response tag. A
 * property stays null when its tag was missing from the response. ActionCode and ReasonCode hold
 * two-digit hex strings, not ASCII text.
 */
using System.Runtime.InteropServices;

namespace Commander.Bean
{
    [ComVisible(false)]
    public class Transaction
    {
        /// <summary>
        /// Filled from the InvoiceNumber tag, not from a tag of the same name.
        /// </summary>
        public string RRN { get; set; }

        public string Amount { get; set; }

        public string TerminalCode { get; set; }

        public string AccountNumber { get; set; }

        public string TransactionSerial { get; set; }

        public string BatchNumber { get; set; }

        public string ReasonCode { get; set; }

        public string ActionCode { get; set; }

        public string PAN { get; set; }

        public string FullName { get; set; }

        public string TransactionType { get; set; }

        public string AdditionalData { get; set; }

        public string OriginalAmount { get; set; }

        public string TransactionDateTime { get; set; }
    }
}
