/*
 * Checks the sale-tax helpers against fixed expected values: the invoice tax number, the Verhoeff
 * check digit, Persian-date conversion and the RSA anti-forgery code. The RSA tests make a fresh
 * 1024-bit key and wrap its public half into Base64 SubjectPublicKeyInfo text with PublicKeyInfo
 * and Der. They hand that text to RsaUtility and use the private parameters to decrypt the result.
 */
using System;
using System.Linq;
using System.Numerics;
using System.Security.Cryptography;
using System.Text;
using SaleTaxUtility;
using Xunit;

public class SaleTaxTests
{
    [Fact]
    public void InvoiceTaxNumberJoinsIdHexDateHexSerialAndCheckDigits()
    {
        // 1402/01/01 is 2023-03-21, day 19437 = 0x4BED; "A" counts as 65 in the first check digit.
        Assert.Equal("A1121604BED3E893", new SaleTaxMain().GetInvoiceTaxNo("A11216", "14020101", 1000));
    }

    [Fact]
    public void VerhoeffGivesTheKnownCheckDigit()
    {
        // The 7 and the 6 of serial 6275 pass through the third and fifth permutation rows.
        Assert.Equal("0", Verhoeff.generateVerhoeff("6275"));
    }

    [Fact]
    public void PersianDateGivesUnixDaysAndFiveDigitHex()
    {
        // 1348/10/11 is expected to be day 0, so its hex form is five zeros.
        Assert.Equal(0, SaleTaxDateUtility.UnixDate("13481011"));
        Assert.Equal("00000", SaleTaxDateUtility.HexUnixDate("13481011"));
    }

    [Theory]
    [InlineData("1402010")]
    [InlineData("14021230")]
    public void ShortOrImpossiblePersianDateThrows(string date)
    {
        Assert.Throws<ArgumentOutOfRangeException>(() => SaleTaxDateUtility.UnixDate(date));
    }

    [Fact]
    public void AntiForgeryCodeIsKeyCodeThenNumberThatDecryptsToTheData()
    {
        using (var rsa = new RSACryptoServiceProvider(1024))
        {
            var key = rsa.ExportParameters(true);
            var code = new RsaUtility().TaxAntiForgeryCode("A1121604BED3E893", PublicKeyInfo(key, RsaOid), "K1", false);

            Assert.StartsWith("K1", code);
            var number = BigInteger.Parse(code.Substring(2));
            // BigInteger.ToByteArray is little-endian two's complement of varying length, so it is
            // padded with sign bytes and cut to the 128 bytes of a 1024-bit key; an extra zero
            // sign byte past 128 is dropped.
            var bytes = number.ToByteArray().Concat(Enumerable.Repeat((byte)(number.Sign < 0 ? 0xFF : 0), 128)).Take(128).ToArray();
            Assert.Equal("A1121604BED3E893", Encoding.Unicode.GetString(RsaUtility.RSADecrypt(bytes, key, false)));
        }
    }

    [Fact]
    public void EncryptWithNonRsaKeyReturnsNull()
    {
        using (var rsa = new RSACryptoServiceProvider(1024))
        {
            // id-ecPublicKey (1.2.840.10045.2.1)
            var key = PublicKeyInfo(rsa.ExportParameters(false), new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x02, 0x01 });
            Assert.Null(RsaUtility.RSAEncrypt("x", key, false));
        }
    }

    private static readonly byte[] RsaOid = { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01 };

    // Base64 of a DER SubjectPublicKeyInfo, as openssl writes it.
    private static string PublicKeyInfo(RSAParameters key, byte[] oid)
    {
        // The zero byte keeps the modulus INTEGER positive, since a 1024-bit modulus has its top
        // bit set; the body is then 129 bytes.
        var rsaKey = Der(0x30, Der(0x02, new byte[] { 0 }, key.Modulus), Der(0x02, key.Exponent));
        // The bytes 5,0 are a DER NULL for the algorithm parameters; the zero before the key is
        // the BIT STRING's unused-bit count.
        return Convert.ToBase64String(Der(0x30, Der(0x30, Der(0x06, oid), new byte[] { 5, 0 }), Der(0x03, new byte[] { 0 }, rsaKey)));
    }

    private static byte[] Der(byte tag, params byte[][] parts)
    {
        var body = parts.SelectMany(p => p).ToArray();
        // Short form below 128 bytes, else 0x81 or 0x82 followed by the length bytes; for example,
        // 129 gives 0x81 0x81.
        var length = body.Length < 0x80 ? new[] { (byte)body.Length }
            : body.Length < 0x100 ? new byte[] { 0x81, (byte)body.Length }
            : new byte[] { 0x82, (byte)(body.Length >> 8), (byte)body.Length };
        return new[] { tag }.Concat(length).Concat(body).ToArray();
    }
}
