using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Forooshgah.Helper
{
    /// <summary>
    /// The licence: a file beside the program that the maker issues for one lock, holding the
    /// lock's id, the licence state (level, edition "type") and the maker's RSA signature over
    /// both. It holds only when the signature verifies with the maker's public key, the embedded
    /// resource Forooshgah.LicenseKey.xml. These files hold no such key, so here every licence is
    /// refused.
    /// </summary>
    static class SoftwareLock
    {
        public static string LicenseFile => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Forooshgah.lic");

        static JObject ReadLicense()
        {
            try { return JObject.Parse(File.ReadAllText(LicenseFile)); }
            catch (Exception) { return null; }
        }

        /// <summary>The id of the lock the saved licence was issued for; null when none is saved.</summary>
        public static string GetSavedLockId() => (string)ReadLicense()?["lockId"];

        /// <summary>Verifies the saved licence; when it holds, leaves its state and edition in App.</summary>
        public static bool CheckSign()
        {
            var license = ReadLicense();
            var lockId = (string)license?["lockId"];
            var state = license?["state"] as JObject;
            var sign = (string)license?["sign"];
            if (lockId == null || state == null || sign == null)
                return false;
            using (var key = typeof(SoftwareLock).Assembly.GetManifestResourceStream("Forooshgah.LicenseKey.xml"))
            {
                if (key == null)
                    return false;
                using (var rsa = new RSACryptoServiceProvider())
                {
                    rsa.FromXmlString(new StreamReader(key).ReadToEnd());
                    var data = Encoding.UTF8.GetBytes(lockId + state.ToString(Formatting.None));
                    try
                    {
                        if (!rsa.VerifyData(data, CryptoConfig.MapNameToOID("SHA256"), Convert.FromBase64String(sign)))
                            return false;
                    }
                    catch (FormatException)
                    {
                        return false;
                    }
                }
            }
            App.LicenseState = state.ToString(Formatting.None);
            App.AppType = (string)state["type"];
            return true;
        }
    }
}
