/*
 * Keeps the static table of two-byte tag codes and, for each tag, how many bytes its length field
 * takes. Initialize fills both and must run before any lookup; TLVManager's constructor calls it.
 * The keys are the hex text Encode makes from a tag, so the byte arrays and the "CFxx" keys must
 * stay in step.
 */
using System.Collections.Generic;
using AltaDex.Classes;

namespace AltaDex.Utility
{
    public class TagUtility
    {

        /// <summary>
        /// Maps encoded tag text to the size of the length field: 1 byte for every tag except
        /// AdditionalData (CF0B), which uses 2.
        /// </summary>
        private static Dictionary<string, int> TagLens_;

        public static byte[] InvoiceNumber { get; private set; }
        public static byte[] Amount { get; private set; }
        public static byte[] TerminalCode { get; private set; }
        public static byte[] CustomerAccount { get; private set; }
        public static byte[] TransactionSerial { get; private set; }
        public static byte[] BatchNumber { get; private set; }
        public static byte[] ResponseCode { get; private set; }
        public static byte[] PAN { get; private set; }
        public static byte[] FullName { get; private set; }
        public static byte[] TransactionType { get; private set; }
        public static byte[] AdditionalData { get; private set; }
        public static byte[] OriginalAmount { get; private set; }
        public static byte[] TransactionDateTime { get; private set; }
        public static byte[] CardSwipTimeOut { get; private set; }
        public static byte[] DataCodePage { get; private set; }
        public static byte[] PrintType { get; private set; }


        public static void Initialize()
        {
            // Creating a fresh dictionary on each call stops repeated Initialize calls, one per
            // new TLVManager, from failing on duplicate Add keys.
            TagLens_ = new Dictionary<string, int>();

            InvoiceNumber = new byte[] { 0x01, 0xCF };
            Amount = new byte[] { 0x02, 0xCF };
            TerminalCode = new byte[] { 0x03, 0xCF };
            CustomerAccount = new byte[] { 0x04, 0xCF };
            TransactionSerial = new byte[] { 0x05, 0xCF };
            BatchNumber = new byte[] { 0x06, 0xCF };
            ResponseCode = new byte[] { 0x07, 0xCF };
            PAN = new byte[] { 0x08, 0xCF };
            FullName = new byte[] { 0x09, 0xCF };
            TransactionType = new byte[] { 0x0A, 0xCF };
            AdditionalData = new byte[] { 0x0B, 0xCF };
            OriginalAmount = new byte[] { 0x0C, 0xCF };
            TransactionDateTime = new byte[] { 0x0D, 0xCF };
            // No tag is defined for 0x0E, so a received CF0E has no entry in the table.
            CardSwipTimeOut = new byte[] { 0x0F, 0xCF };
            DataCodePage = new byte[] { 0x10, 0xCF };
            PrintType = new byte[] { 0x11, 0xCF };

            TagLens_.Add("CF01", 1);
            TagLens_.Add("CF02", 1);
            TagLens_.Add("CF03", 1);
            TagLens_.Add("CF04", 1);
            TagLens_.Add("CF05", 1);
            TagLens_.Add("CF06", 1);
            TagLens_.Add("CF07", 1);
            TagLens_.Add("CF08", 1);
            TagLens_.Add("CF09", 1);
            TagLens_.Add("CF0A", 1);
            TagLens_.Add("CF0B", 2);
            TagLens_.Add("CF0C", 1);
            TagLens_.Add("CF0D", 1);
            TagLens_.Add("CF0F", 1);
            TagLens_.Add("CF10", 1);
            TagLens_.Add("CF11", 1);
        }

        public static string Encode(TAG Tag)
        {
            string s = "";

            // Walks the bytes from last to first, so { 0x0B, 0xCF } becomes "CF0B", matching the
            // TagLens_ keys.
            for (int i = Tag.Data.Length; i > 0; i--)
            {
                s += string.Format("{0:X2}", Tag.Data[i - 1]);
            }

            return s;
        }

        public static int GetTagLenSize(TAG Tag)
        {
            // The dictionary indexer throws KeyNotFoundException for a tag not in the table, and
            // Parse turns that into its unknown-tag error.
            return TagLens_[Encode(Tag)];
        }

    }
}
