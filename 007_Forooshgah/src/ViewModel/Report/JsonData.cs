/*
 * Newtonsoft.Json classes for reading a JSON response. JsonData holds reference, uid, fiscal,
 * status and tax fields plus a nested Data object. Data carries a success flag, a warning array
 * and an array of Error entries with code, message and detail. Each property maps to the camelCase
 * key named in its JsonProperty attribute.
 */
using Newtonsoft.Json;

namespace Forooshgah.ViewModel.Report
{
    using Newtonsoft.Json;

    public class JsonData
    {
        [JsonProperty("referenceNumber")]
        public string ReferenceNumber { get; set; }

        [JsonProperty("uid")]
        public string Uid { get; set; }

        [JsonProperty("fiscalId")]
        public string FiscalId { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("data")]
        public Data Data { get; set; }

        /// <summary>
        /// Typed as object, so whatever JSON value the key holds is kept without a fixed type.
        /// </summary>
        [JsonProperty("packetType")]
        public object PacketType { get; set; }

        [JsonProperty("taxId")]
        public string TaxId { get; set; }
    }

    public class Data
    {
        [JsonProperty("confirmationReferenceId")]
        public object ConfirmationReferenceId { get; set; }

        [JsonProperty("error")]
        public Error[] Error { get; set; }

        [JsonProperty("warning")]
        public object[] Warning { get; set; }

        /// <summary>
        /// A missing success key leaves false, the bool default.
        /// </summary>
        [JsonProperty("success")]
        public bool Success { get; set; }
    }

    public class Error
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("detail")]
        public object Detail { get; set; }
    }
}
