using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace SaleTaxUtility
{
    /// <summary>
    /// Reads keys in OpenSSL's DER forms.
    /// </summary>
    public static class opensslkey
    {
        private static readonly byte[] RsaEncryptionOid = { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01 };

        /// <summary>
        /// Decodes an X.509 SubjectPublicKeyInfo:
        /// SEQUENCE { SEQUENCE { OID rsaEncryption, NULL }, BIT STRING { SEQUENCE { INTEGER n, INTEGER e } } }.
        /// </summary>
        public static RSACryptoServiceProvider DecodeX509PublicKey(byte[] x509key)
        {
            var publicKeyInfo = Sequence(new BinaryReader(new MemoryStream(x509key)));
            if (!Expect(Sequence(publicKeyInfo), 0x06).SequenceEqual(RsaEncryptionOid))
            {
                throw new CryptographicException("The key is not an RSA public key");
            }

            // The bit string's first byte counts its unused bits.
            var bitString = Expect(publicKeyInfo, 0x03);
            var key = Sequence(new BinaryReader(new MemoryStream(bitString, 1, bitString.Length - 1)));
            var rsa = new RSACryptoServiceProvider();
            rsa.ImportParameters(new RSAParameters { Modulus = Integer(key), Exponent = Integer(key) });
            return rsa;
        }

        private static BinaryReader Sequence(BinaryReader reader)
        {
            return new BinaryReader(new MemoryStream(Expect(reader, 0x30)));
        }

        // Reads one tag and length and returns the value's bytes.
        private static byte[] Expect(BinaryReader reader, byte tag)
        {
            if (reader.ReadByte() != tag)
            {
                throw new CryptographicException("Bad DER: tag " + tag + " expected");
            }

            int length = reader.ReadByte();
            if (length > 0x80)
            {
                var size = length - 0x80;
                length = 0;
                for (var i = 0; i < size; i++)
                {
                    length = (length << 8) | reader.ReadByte();
                }
            }

            return reader.ReadBytes(length);
        }

        // An INTEGER without the leading zero byte DER adds to keep it positive.
        private static byte[] Integer(BinaryReader reader)
        {
            var value = Expect(reader, 0x02);
            return value.SkipWhile((b, i) => b == 0 && i < value.Length - 1).ToArray();
        }
    }
}
