using System;
using System.Configuration;
using System.IO;

namespace Forooshgah.Helper
{
    /// <summary>
    /// Options of this installation, read from the program's config (appSettings) on every call:
    /// the parts of the program that are on, with "true", and the edition.
    /// </summary>
    public static class ConfigHelper
    {
        public enum AppType
        {
            General,
            Car
        }

        static bool Get(string key) => bool.TryParse(ConfigurationManager.AppSettings[key], out var value) && value;

        /// <summary>Several branches (VahedSenfi).</summary>
        public static bool GetShobeh() => Get("Shobeh");
        /// <summary>Several warehouses.</summary>
        public static bool GetChandAnbareh() => Get("ChandAnbareh");
        public static bool GetDaryaftAmani() => Get("DaryaftAmani");
        public static bool GetTaghsit() => Get("Taghsit");
        public static bool GetRaasGiriCheck() => Get("RaasGiriCheck");
        public static bool GetJashnvareh() => Get("Jashnvareh");
        public static bool GetGoroohBandiTarafHesab() => Get("GoroohBandiTarafHesab");
        public static bool GetImportFactorFromExcel() => Get("ImportFactorFromExcel");
        /// <summary>Invoices are sent to the tax portal.</summary>
        public static bool GetDarayi() => Get("Darayi");
        /// <summary>Customers' own invoice layouts.</summary>
        public static bool GetQuabeLio() => Get("QuabeLio");
        public static bool GetVelraBex() => Get("VelraBex");
        public static bool GetPakhshSense() => Get("PakhshSense");
        public static bool GetMelbenexYadak() => Get("MelbenexYadak");

        public static AppType GetAppType() =>
            Enum.TryParse(ConfigurationManager.AppSettings["AppType"], out AppType type) ? type : AppType.General;

        /// <summary>Folder of the invoice images; "Images" beside the program unless set.</summary>
        public static string GetFolderImages() =>
            ConfigurationManager.AppSettings["FolderImages"] ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Images");
    }
}
