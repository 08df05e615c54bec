// Stand-in for IPE.SmsIrClient (client of the sms.ir web service): sends nothing off this machine;
// answers each bulk send from the request itself, one message id per mobile number.
using System;
using System.Linq;
using System.Threading.Tasks;

namespace IPE.SmsIrClient
{
    public class SmsIr
    {
        private readonly string apiKey;
        private static int lastMessageId;

        public SmsIr(string apiKey)
        {
            this.apiKey = apiKey;
        }

        public Task<SendResult> BulkSendAsync(long lineNumber, string messageText, string[] mobiles)
        {
            if (string.IsNullOrWhiteSpace(apiKey))
                throw new UnauthorizedAccessException("API key is empty.");
            var result = new SendResult
            {
                PackId = Guid.NewGuid(),
                MessageIds = mobiles.Select(m => System.Threading.Interlocked.Increment(ref lastMessageId)).ToArray()
            };
            return Task.FromResult(result);
        }
    }

    public class SendResult
    {
        public Guid PackId { get; set; }
        public int[] MessageIds { get; set; }
    }
}
