/*
 * Settings records, each a Parameters subclass saved under the EntityInfo name with HasKey false,
 * and each property mapped by EntityPropertyInfo. Every setter passes the property name, the old
 * value and the assignment to OnPropertyChanged. C# evaluates arguments left to right, so the old
 * value is read before the assignment stores the new one. The records hold the chosen financial
 * period, branch choice, order-to-invoice automation, print choices per document kind, general
 * flags, messaging values and scale connection values.
 */
using Mercury.Framework;

namespace Forooshgah.UIModel
{
    /// <summary>
    /// Holds the chosen financial period as a plain int; a new instance starts at 0.
    /// </summary>
    [EntityInfo(Name = "DorehMaliUserSettings", HasKey = false)]
    public class DorehMaliUserSettings : Parameters
    {
        /// <summary>
        /// Backing field; writing it directly skips OnPropertyChanged.
        /// </summary>
        int _dorehMaliJari;
        [EntityPropertyInfo(Name = "DorehMaliJari")]
        public int DorehMaliJari { get => _dorehMaliJari; set => OnPropertyChanged("DorehMaliJari", _dorehMaliJari, _dorehMaliJari = value); }
    }

    /// <summary>
    /// Branch choice. Sanad.OnConfirm treats a ShobehJari of 0 or less as no branch.
    /// </summary>
    [EntityInfo(Name = "ShobehSetting", HasKey = false)]
    public class ShobehSetting : Parameters
    {
        int _shobehJari;
        /// <summary>
        /// Kept as one string. Its format is decided by whoever reads it, since the setter stores
        /// any text unchanged.
        /// </summary>
        string _allowedShoab;
        [EntityPropertyInfo(Name = "ShobehJari")]
        public int ShobehJari { get => _shobehJari; set => OnPropertyChanged("ShobehJari", _shobehJari, _shobehJari = value); }
        [EntityPropertyInfo(Name = "AllowedShoab")]
        public string AllowedShoab { get => _allowedShoab; set => OnPropertyChanged("AllowedShoab", _allowedShoab, _allowedShoab = value); }
    }

    [EntityInfo(Name = "SanadSettings", HasKey = false)]
    public class SanadSettings : Parameters
    {
        /// <summary>
        /// Nullable, so an unset choice (null) can be told apart from an explicit false.
        /// </summary>
        bool? _automatic;
        [EntityPropertyInfo(Name = "AutomaticFactorWhenSefareshIsTasviehShodeh")]
        public bool? AutomaticFactorWhenSefareshIsTasviehShodeh { get => _automatic; set => OnPropertyChanged("AutomaticFactorWhenSefareshIsTasviehShodeh", _automatic, _automatic = value); }
    }
}
namespace Forooshgah.UIModel
{
    [Mercury.Framework.EntityInfo(Name = "PrintSettings", HasKey = false)]
    public class PrintSettings : Mercury.Framework.Parameters
    {
        /// <summary>
        /// The page type, printer, copy count and preview flag are kept per document kind (sale,
        /// purchase, sale return, purchase return, order), with extra printers and a report printer
        /// beside them.
        /// </summary>
        string _factorForooshPageType;
        [Mercury.Framework.EntityPropertyInfo(Name = "FactorForooshPageType")] public string FactorForooshPageType { get => _factorForooshPageType; set => OnPropertyChanged("FactorForooshPageType", _factorForooshPageType, _factorForooshPageType = value); }
        string _factorKharidPageType;
        [Mercury.Framework.EntityPropertyInfo(Name = "FactorKharidPageType")] public string FactorKharidPageType { get => _factorKharidPageType; set => OnPropertyChanged("FactorKharidPageType", _factorKharidPageType, _factorKharidPageType = value); }
        string _bargashtAzForooshPageType;
        [Mercury.Framework.EntityPropertyInfo(Name = "BargashtAzForooshPageType")] public string BargashtAzForooshPageType { get => _bargashtAzForooshPageType; set => OnPropertyChanged("BargashtAzForooshPageType", _bargashtAzForooshPageType, _bargashtAzForooshPageType = value); }
        string _odatKharidPageType;
        [Mercury.Framework.EntityPropertyInfo(Name = "OdatKharidPageType")] public string OdatKharidPageType { get => _odatKharidPageType; set => OnPropertyChanged("OdatKharidPageType", _odatKharidPageType, _odatKharidPageType = value); }
        string _sefareshPageType;
        [Mercury.Framework.EntityPropertyInfo(Name = "SefareshPageType")] public string SefareshPageType { get => _sefareshPageType; set => OnPropertyChanged("SefareshPageType", _sefareshPageType, _sefareshPageType = value); }
        string _factorForooshPrinter;
        [Mercury.Framework.EntityPropertyInfo(Name = "FactorForooshPrinter")] public string FactorForooshPrinter { get => _factorForooshPrinter; set => OnPropertyChanged("FactorForooshPrinter", _factorForooshPrinter, _factorForooshPrinter = value); }
        /// <summary>
        /// The second and third sale printers are separate fields; SecondPrinterEnabled is stored
        /// as an independent flag.
        /// </summary>
        string _secondFactorForooshPrinter;
        [Mercury.Framework.EntityPropertyInfo(Name = "SecondFactorForooshPrinter")] public string SecondFactorForooshPrinter { get => _secondFactorForooshPrinter; set => OnPropertyChanged("SecondFactorForooshPrinter", _secondFactorForooshPrinter, _secondFactorForooshPrinter = value); }
        string _thirdFactorForooshPrinter;
        [Mercury.Framework.EntityPropertyInfo(Name = "ThirdFactorForooshPrinter")] public string ThirdFactorForooshPrinter { get => _thirdFactorForooshPrinter; set => OnPropertyChanged("ThirdFactorForooshPrinter", _thirdFactorForooshPrinter, _thirdFactorForooshPrinter = value); }
        string _factorKharidPrinter;
        [Mercury.Framework.EntityPropertyInfo(Name = "FactorKharidPrinter")] public string FactorKharidPrinter { get => _factorKharidPrinter; set => OnPropertyChanged("FactorKharidPrinter", _factorKharidPrinter, _factorKharidPrinter = value); }
        string _bargashtAzForooshPrinter;
        [Mercury.Framework.EntityPropertyInfo(Name = "BargashtAzForooshPrinter")] public string BargashtAzForooshPrinter { get => _bargashtAzForooshPrinter; set => OnPropertyChanged("BargashtAzForooshPrinter", _bargashtAzForooshPrinter, _bargashtAzForooshPrinter = value); }
        string _odatKharidPrinter;
        [Mercury.Framework.EntityPropertyInfo(Name = "OdatKharidPrinter")] public string OdatKharidPrinter { get => _odatKharidPrinter; set => OnPropertyChanged("OdatKharidPrinter", _odatKharidPrinter, _odatKharidPrinter = value); }
        string _sefareshPrinter;
        [Mercury.Framework.EntityPropertyInfo(Name = "SefareshPrinter")] public string SefareshPrinter { get => _sefareshPrinter; set => OnPropertyChanged("SefareshPrinter", _sefareshPrinter, _sefareshPrinter = value); }
        string _reportPrinter;
        [Mercury.Framework.EntityPropertyInfo(Name = "ReportPrinter")] public string ReportPrinter { get => _reportPrinter; set => OnPropertyChanged("ReportPrinter", _reportPrinter, _reportPrinter = value); }
        /// <summary>
        /// Copy counts start at 0 on a new instance; a caller relying on at least one copy must
        /// treat 0 itself.
        /// </summary>
        int _tedadPrintFactorForoosh;
        [Mercury.Framework.EntityPropertyInfo(Name = "TedadPrintFactorForoosh")] public int TedadPrintFactorForoosh { get => _tedadPrintFactorForoosh; set => OnPropertyChanged("TedadPrintFactorForoosh", _tedadPrintFactorForoosh, _tedadPrintFactorForoosh = value); }
        int _tedadPrintFactorKharid;
        [Mercury.Framework.EntityPropertyInfo(Name = "TedadPrintFactorKharid")] public int TedadPrintFactorKharid { get => _tedadPrintFactorKharid; set => OnPropertyChanged("TedadPrintFactorKharid", _tedadPrintFactorKharid, _tedadPrintFactorKharid = value); }
        int _tedadPrintBargashtAzForoosh;
        [Mercury.Framework.EntityPropertyInfo(Name = "TedadPrintBargashtAzForoosh")] public int TedadPrintBargashtAzForoosh { get => _tedadPrintBargashtAzForoosh; set => OnPropertyChanged("TedadPrintBargashtAzForoosh", _tedadPrintBargashtAzForoosh, _tedadPrintBargashtAzForoosh = value); }
        /// <summary>
        /// The property and its mapped Name keep the same spelling; renaming the property while
        /// keeping Name leaves stored values readable.
        /// </summary>
        int _tedadPrintOdatKhrid;
        [Mercury.Framework.EntityPropertyInfo(Name = "TedadPrintOdatKhrid")] public int TedadPrintOdatKhrid { get => _tedadPrintOdatKhrid; set => OnPropertyChanged("TedadPrintOdatKhrid", _tedadPrintOdatKhrid, _tedadPrintOdatKhrid = value); }
        int _tedadPrintSefaresh;
        [Mercury.Framework.EntityPropertyInfo(Name = "TedadPrintSefaresh")] public int TedadPrintSefaresh { get => _tedadPrintSefaresh; set => OnPropertyChanged("TedadPrintSefaresh", _tedadPrintSefaresh, _tedadPrintSefaresh = value); }
        int _tedadPrintReport;
        [Mercury.Framework.EntityPropertyInfo(Name = "TedadPrintReport")] public int TedadPrintReport { get => _tedadPrintReport; set => OnPropertyChanged("TedadPrintReport", _tedadPrintReport, _tedadPrintReport = value); }
        bool _factorForooshPreview;
        [Mercury.Framework.EntityPropertyInfo(Name = "FactorForooshPreview")] public bool FactorForooshPreview { get => _factorForooshPreview; set => OnPropertyChanged("FactorForooshPreview", _factorForooshPreview, _factorForooshPreview = value); }
        bool _factorKharidPreview;
        [Mercury.Framework.EntityPropertyInfo(Name = "FactorKharidPreview")] public bool FactorKharidPreview { get => _factorKharidPreview; set => OnPropertyChanged("FactorKharidPreview", _factorKharidPreview, _factorKharidPreview = value); }
        bool _bargashtAzForooshPreview;
        [Mercury.Framework.EntityPropertyInfo(Name = "BargashtAzForooshPreview")] public bool BargashtAzForooshPreview { get => _bargashtAzForooshPreview; set => OnPropertyChanged("BargashtAzForooshPreview", _bargashtAzForooshPreview, _bargashtAzForooshPreview = value); }
        bool _odatKharidPreview;
        [Mercury.Framework.EntityPropertyInfo(Name = "OdatKharidPreview")] public bool OdatKharidPreview { get => _odatKharidPreview; set => OnPropertyChanged("OdatKharidPreview", _odatKharidPreview, _odatKharidPreview = value); }
        bool _sefareshPreview;
        [Mercury.Framework.EntityPropertyInfo(Name = "SefareshPreview")] public bool SefareshPreview { get => _sefareshPreview; set => OnPropertyChanged("SefareshPreview", _sefareshPreview, _sefareshPreview = value); }
        /// <summary>
        /// Two preview switches, one for invoices and one for reports, stored alongside the
        /// per-kind preview flags above.
        /// </summary>
        bool _printPriviewFactorActive;
        [Mercury.Framework.EntityPropertyInfo(Name = "PrintPriviewFactorActive")] public bool PrintPriviewFactorActive { get => _printPriviewFactorActive; set => OnPropertyChanged("PrintPriviewFactorActive", _printPriviewFactorActive, _printPriviewFactorActive = value); }
        bool _printPriviewReportActive;
        [Mercury.Framework.EntityPropertyInfo(Name = "PrintPriviewReportActive")] public bool PrintPriviewReportActive { get => _printPriviewReportActive; set => OnPropertyChanged("PrintPriviewReportActive", _printPriviewReportActive, _printPriviewReportActive = value); }
        bool _secondPrinterEnabled;
        [Mercury.Framework.EntityPropertyInfo(Name = "SecondPrinterEnabled")] public bool SecondPrinterEnabled { get => _secondPrinterEnabled; set => OnPropertyChanged("SecondPrinterEnabled", _secondPrinterEnabled, _secondPrinterEnabled = value); }
    }

    [Mercury.Framework.EntityInfo(Name = "GeneralSettings", HasKey = false)]
    public class GeneralSettings : Mercury.Framework.Parameters
    {
        /// <summary>
        /// Automation and display flags, each stored on its own; none depends on another inside
        /// this class.
        /// </summary>
        bool _autosendFactorToDaraei;
        [Mercury.Framework.EntityPropertyInfo(Name = "AutosendFactorToDaraei")] public bool AutosendFactorToDaraei { get => _autosendFactorToDaraei; set => OnPropertyChanged("AutosendFactorToDaraei", _autosendFactorToDaraei, _autosendFactorToDaraei = value); }
        bool _autosendSMSAfterFactor;
        [Mercury.Framework.EntityPropertyInfo(Name = "AutosendSMSAfterFactor")] public bool AutosendSMSAfterFactor { get => _autosendSMSAfterFactor; set => OnPropertyChanged("AutosendSMSAfterFactor", _autosendSMSAfterFactor, _autosendSMSAfterFactor = value); }
        bool _showBackupMessage;
        [Mercury.Framework.EntityPropertyInfo(Name = "ShowBackupMessage")] public bool ShowBackupMessage { get => _showBackupMessage; set => OnPropertyChanged("ShowBackupMessage", _showBackupMessage, _showBackupMessage = value); }
        bool _showPictureWithKala;
        [Mercury.Framework.EntityPropertyInfo(Name = "ShowPictureWithKala")] public bool ShowPictureWithKala { get => _showPictureWithKala; set => OnPropertyChanged("ShowPictureWithKala", _showPictureWithKala, _showPictureWithKala = value); }
        bool _showQuickMenuItems;
        [Mercury.Framework.EntityPropertyInfo(Name = "ShowQuickMenuItems")] public bool ShowQuickMenuItems { get => _showQuickMenuItems; set => OnPropertyChanged("ShowQuickMenuItems", _showQuickMenuItems, _showQuickMenuItems = value); }
        bool _tarikhAsliInFactorAvailable;
        [Mercury.Framework.EntityPropertyInfo(Name = "TarikhAsliInFactorAvailable")] public bool TarikhAsliInFactorAvailable { get => _tarikhAsliInFactorAvailable; set => OnPropertyChanged("TarikhAsliInFactorAvailable", _tarikhAsliInFactorAvailable, _tarikhAsliInFactorAvailable = value); }
        bool _tozihatInFactorAvailable;
        [Mercury.Framework.EntityPropertyInfo(Name = "TozihatInFactorAvailable")] public bool TozihatInFactorAvailable { get => _tozihatInFactorAvailable; set => OnPropertyChanged("TozihatInFactorAvailable", _tozihatInFactorAvailable, _tozihatInFactorAvailable = value); }
        /// <summary>
        /// Stored as free text with no check in the setter.
        /// </summary>
        string _defaultMenu;
        [Mercury.Framework.EntityPropertyInfo(Name = "DefaultMenu")] public string DefaultMenu { get => _defaultMenu; set => OnPropertyChanged("DefaultMenu", _defaultMenu, _defaultMenu = value); }
    }

    [Mercury.Framework.EntityInfo(Name = "SmsIrSetting", HasKey = false)]
    public class SmsIrSetting : Mercury.Framework.Parameters
    {
        /// <summary>
        /// Stored as a plain string like every other setting and raised through OnPropertyChanged
        /// with its old value, so listeners of that event receive the value too.
        /// </summary>
        string _apiKey;
        [Mercury.Framework.EntityPropertyInfo(Name = "ApiKey")] public string ApiKey { get => _apiKey; set => OnPropertyChanged("ApiKey", _apiKey, _apiKey = value); }
        string _smsNumber;
        [Mercury.Framework.EntityPropertyInfo(Name = "SmsNumber")] public string SmsNumber { get => _smsNumber; set => OnPropertyChanged("SmsNumber", _smsNumber, _smsNumber = value); }
        string _afterFactorSMS;
        /// <summary>
        /// Message text kept as given; any placeholders in it are filled by the code that sends it.
        /// </summary>
        [Mercury.Framework.EntityPropertyInfo(Name = "AfterFactorSMS")] public string AfterFactorSMS { get => _afterFactorSMS; set => OnPropertyChanged("AfterFactorSMS", _afterFactorSMS, _afterFactorSMS = value); }
    }

    [Mercury.Framework.EntityInfo(Name = "RadinScaleSetting", HasKey = false)]
    public class RadinScaleSetting : Mercury.Framework.Parameters
    {
        /// <summary>
        /// Holds both connection forms side by side (ServerIP with PortNumber, and ComPort), plus
        /// the Network and IsMKII flags; setting one does not clear the others.
        /// </summary>
        bool _network;
        [Mercury.Framework.EntityPropertyInfo(Name = "Network")] public bool Network { get => _network; set => OnPropertyChanged("Network", _network, _network = value); }
        bool _isMKII;
        [Mercury.Framework.EntityPropertyInfo(Name = "IsMKII")] public bool IsMKII { get => _isMKII; set => OnPropertyChanged("IsMKII", _isMKII, _isMKII = value); }
        string _serverIP;
        [Mercury.Framework.EntityPropertyInfo(Name = "ServerIP")] public string ServerIP { get => _serverIP; set => OnPropertyChanged("ServerIP", _serverIP, _serverIP = value); }
        int _portNumber;
        /// <summary>
        /// An int with no range check in the setter, so any value, including 0 or a negative one,
        /// is stored as given.
        /// </summary>
        [Mercury.Framework.EntityPropertyInfo(Name = "PortNumber")] public int PortNumber { get => _portNumber; set => OnPropertyChanged("PortNumber", _portNumber, _portNumber = value); }
        string _comPort;
        [Mercury.Framework.EntityPropertyInfo(Name = "ComPort")] public string ComPort { get => _comPort; set => OnPropertyChanged("ComPort", _comPort, _comPort = value); }
    }
}
