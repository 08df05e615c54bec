/*
 * Managed forms of the Win32 CryptoAPI structures CERT_NAME_BLOB and CRYPT_KEY_PROV_INFO, for
 * passing to native calls.
 */
using System;
using System.Runtime.InteropServices;

namespace SaleTaxUtility
{
    [StructLayout(LayoutKind.Sequential)]
    public struct CERT_NAME_BLOB
    {
        public uint cbData;
        public IntPtr pbData;
    }

    /// <summary>
    /// CharSet.Unicode marshals the two names as wide-character strings.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CRYPT_KEY_PROV_INFO
    {
        public string pwszContainerName;
        public string pwszProvName;
        public uint dwProvType;
        public uint dwFlags;
        public uint cProvParam;
        public IntPtr rgProvParam;
        public uint dwKeySpec;
    }
}
