/*
 * Declares crypt32.dll imports for encoding an X.500 name, creating a self-signed certificate and
 * freeing a certificate context. SetLastError lets callers read the failure code with
 * Marshal.GetLastWin32Error.
 */
using System;
using System.Runtime.InteropServices;

namespace SaleTaxUtility
{
    public class Win32
    {

        [DllImport("crypt32.dll", SetLastError = true)]
        public static extern IntPtr CertCreateSelfSignCertificate(IntPtr hProv, ref CERT_NAME_BLOB pSubjectIssuerBlob, uint dwFlagsm, ref CRYPT_KEY_PROV_INFO pKeyProvInfo, IntPtr pSignatureAlgorithm,
           IntPtr pStartTime, IntPtr pEndTime, IntPtr other);

        /// <summary>
        /// pcbEncoded works in both directions: it passes the buffer size in and receives the
        /// encoded length back.
        /// </summary>
        [DllImport("crypt32.dll", SetLastError = true)]
        public static extern bool CertStrToName(uint dwCertEncodingType, string pszX500, uint dwStrType, IntPtr pvReserved, [Out, In] byte[] pbEncoded, ref uint pcbEncoded, IntPtr other);

        [DllImport("crypt32.dll", SetLastError = true)]
        public static extern bool CertFreeCertificateContext(IntPtr hCertStore);
    }
    
}
