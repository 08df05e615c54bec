/*
 * Checks how TLVManager builds and reads framed TLV messages. A frame is three marker bytes, then
 * for each field a two-byte tag, a length and the value, then the same three marker bytes. The
 * tests compare requests byte for byte, parse replies back, round-trip values that need a two-byte
 * length, and check the message prefix of each rejection.
 */
using System;
using System.Collections.Generic;
using System.Text;
using AltaDex;
using AltaDex.Classes;
using AltaDex.Utility;
using Xunit;

namespace AltaDex.Tests
{
    // One class: TLVManager rebuilds static tag tables, so these tests must not run in parallel.
    public class TLVManagerTests
    {
        static byte[] Frame(params byte[] body)
        {
            var b = new List<byte>(Encoding.ASCII.GetBytes("@@@"));
            b.AddRange(body);
            b.AddRange(Encoding.ASCII.GetBytes("@@@"));
            return b.ToArray();
        }

        [Fact]
        public void BuildsPurchaseRequestBetweenMarkers()
        {
            byte[] request = new TLVManager().ADD(TagUtility.Amount, "1500").ADD(TagUtility.PrintType, (byte)2).Serialize();

            // Amount goes out as tag bytes 02 CF, length 4 and its ASCII text. Print type 2 goes
            // out as 11 CF, length 1, value 2.
            Assert.Equal(Frame(0x02, 0xCF, 4, (byte)'1', (byte)'5', (byte)'0', (byte)'0', 0x11, 0xCF, 1, 2), request);
        }

        [Fact]
        public void ParsesFramedReply()
        {
            var reply = new TLVManager().Parse(Frame(0x02, 0xCF, 3, (byte)'7', (byte)'0', (byte)'0', 0x07, 0xCF, 2, 0, 0));

            // Tags lists tags in the order they arrived, with each tag's two wire bytes written in
            // reverse, so 02 CF reads as CF02.
            Assert.Equal(new List<string> { "CF02", "CF07" }, reply.Tags);
            Assert.Equal("700", reply.GetTLVs(TagUtility.Amount)[0].GetASCII());
            Assert.Equal(new byte[] { 0, 0 }, reply.GetTLVs(new TAG(TagUtility.ResponseCode))[0].V.Data);
        }

        [Theory]
        [InlineData(300)]
        [InlineData(40000)]
        public void AdditionalDataWithTwoByteLengthSurvivesRoundTrip(int length)
        {
            // 300 is more than one length byte can hold (255). 40000 is also above 32767, so the
            // two-byte length has to be read back as unsigned.
            string text = new string('x', length);
            byte[] request = new TLVManager().ADDAdditionalData(text).Serialize();

            var parsed = new TLVManager().Parse(request);

            Assert.Equal(text, parsed.GetTLVs(TagUtility.AdditionalData)[0].GetASCII());
        }

        [Fact]
        public void EqualTagsHashAlike()
        {
            // The manager is made only for its side effect of building the static tag tables
            // before any TAG is created.
            new TLVManager();
            var tags = new HashSet<TAG> { new TAG(TagUtility.Amount) };

            Assert.Contains(new TAG(new byte[] { 0x02, 0xCF }), tags);
        }

        [Theory]
        [InlineData("4040", "Bad length")]
        [InlineData("2323230102CF40404040", "Bad header")]
        [InlineData("40404002CF0131232323", "Bad footer")]
        [InlineData("404040EECF0131404040", "Unknown tag")]
        [InlineData("40404002CF0531404040", "Bad value length")]
        public void RejectsMalformedReply(string hex, string error)
        {
            // The cases are: only two bytes; a wrong opening marker; a wrong closing marker; an
            // unknown first tag byte; and a length of 5 with only one value byte before the
            // footer.
            byte[] raw = new byte[hex.Length / 2];
            for (int i = 0; i < raw.Length; i++)
                raw[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);

            var ex = Assert.Throws<Exception>(() => new TLVManager().Parse(raw));
            Assert.StartsWith(error, ex.Message);
        }

        [Fact]
        public void RefusesOneByteLengthForAdditionalDataAndLongValues()
        {
            var manager = new TLVManager();

            // Additional data must go through ADDAdditionalData with its two-byte length. 256
            // characters is one more than a single length byte allows.
            Assert.Throws<Exception>(() => manager.ADD(TagUtility.AdditionalData, "x"));
            Assert.Throws<Exception>(() => manager.ADD(TagUtility.Amount, new string('1', 256)));
        }
    }
}
