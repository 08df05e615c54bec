/*
 * Encrypts text with an RSA public key given as Base64 text, decrypts bytes with supplied RSA
 * parameters, and turns encrypted bytes into a decimal code for COM callers. TaxAntiForgeryCode
 * calls RSAEncrypt and appends its bytes, read as a number, to a key code. Each RSA call uses its
 * own provider, which is disposed when the call ends, and cryptographic failures are written to
 * the console and returned as null.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace SaleTaxUtility
{
    [ComVisible(true)]
    public class RsaUtility
    {

        public static byte[] RSAEncrypt(string DataToEncrypt, string pemKey, bool DoOAEPPadding)
        {
            try
            {
                byte[] encryptedDataBytes;
                using (RSACryptoServiceProvider RSA = new RSACryptoServiceProvider())
                {
                    // The key must be bare Base64, because PEM header lines make FromBase64String
                    // throw a FormatException that the catch below does not handle.
                    byte[] plainKey = Convert.FromBase64String(pemKey);
                   var   RSAKeyInfo = opensslkey.DecodeX509PublicKey(plainKey);

                    // UTF-16 takes two bytes per character, so with a 2048-bit key and PKCS#1 v1.5
                    // padding at most 245 bytes, or 122 characters, fit; longer text makes Encrypt
                    // throw, and the method returns null.
                    UnicodeEncoding ByteConverter = new UnicodeEncoding();
                    byte[] plainText = ByteConverter.GetBytes(DataToEncrypt);
                    // Only the public parameters are copied, which is enough to encrypt.
                    RSA.ImportParameters(RSAKeyInfo.ExportParameters(false));
                    encryptedDataBytes = RSA.Encrypt(plainText, DoOAEPPadding);
                }
                return encryptedDataBytes;
            }
            catch (CryptographicException e)
            {
                Console.WriteLine(e.Message);
                return null;
            }
        }

        /// <summary>
        /// RSAKeyInfo must include the private parameters, or Decrypt fails and null is returned.
        /// </summary>
        public static byte[] RSADecrypt(byte[] DataToDecrypt, RSAParameters RSAKeyInfo, bool DoOAEPPadding)
        {
            try
            {
                byte[] decryptedData;
                //Create a new instance of RSACryptoServiceProvider.
                using (RSACryptoServiceProvider RSA = new RSACryptoServiceProvider())
                {

                    //Import the RSA Key information.
                    RSA.ImportParameters(RSAKeyInfo);

                    //Decrypt the passed byte array and specify OAEP padding.  
                    //OAEP padding is only available on Microsoft Windows XP or
                    //later.  
                    decryptedData = RSA.Decrypt(DataToDecrypt, DoOAEPPadding);
                }
                return decryptedData;
            }
            //Catch and display a CryptographicException  
            //to the console.
            catch (CryptographicException e)
            {
                Console.WriteLine(e.ToString());

                return null;
            }

        }
        [ComVisible(true)]
        public string TaxAntiForgeryCode(string DataToEncrypt, string pemKey, string keyCode, bool DoOAEPPadding)
        {
            byte[] data= RSAEncrypt(DataToEncrypt, pemKey, DoOAEPPadding);
            
            // BigInteger reads the bytes as little-endian two's complement, so the decimal text
            // may start with a minus sign.
            System.Numerics.BigInteger bi = new System.Numerics.BigInteger(data);
            return keyCode + bi.ToString();

        }

    }
}
